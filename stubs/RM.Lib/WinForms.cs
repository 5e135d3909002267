// Stand-in for TOTVS RM (RM.Lib.WinForms): the action, screens and controls that RMCstBoletoSimples uses, on plain WinForms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RM.Lib.Server;

namespace RM.Lib.WinForms
{
    /// <summary>Título de um controle, mostrado acima dele.</summary>
    public class RMSLabel : Label
    {
        public RMSLabel(Control owner)
        {
            AutoSize = false;
            Height = 16;
            owner.ParentChanged += (s, e) => Parent = owner.Parent;
            owner.LocationChanged += (s, e) => Location = new Point(owner.Left, owner.Top - Height);
        }

        /// <summary>Segue o controle, que já é escalado.</summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified & BoundsSpecified.Width);
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    public class RMSTextBox : TextBox
    {
        public RMSTextBox()
        {
            Label = new RMSLabel(this);
        }

        public RMSLabel Label { get; }
        public bool Chriptography { get; set; }
        public bool FormatFromMetaData { get; set; }
    }

    /// <summary>Lista de Items cujo valor (SelectedValue) é o item de mesma posição em Values.</summary>
    public class RMSComboBox : ComboBox
    {
        public RMSComboBox()
        {
            Label = new RMSLabel(this);
        }

        public RMSLabel Label { get; }
        public List<object> Values { get; } = new List<object>();

        public new object SelectedValue
        {
            get { return SelectedIndex >= 0 && SelectedIndex < Values.Count ? Values[SelectedIndex] : null; }
            set { SelectedIndex = Values.FindIndex(v => Convert.ToString(v) == Convert.ToString(value)); }
        }
    }

    /// <summary>Grupo de opções: Items são os textos, Values os valores; Value é o valor marcado.</summary>
    public class RMSRadioGroup : GroupBox
    {
        private object value;

        public List<object> Items { get; } = new List<object>();
        public List<object> Values { get; } = new List<object>();
        public event EventHandler ValueChanged;

        public object Value
        {
            get { return value; }
            set
            {
                if (Convert.ToString(value) == Convert.ToString(this.value))
                    return;
                this.value = value;
                foreach (RadioButton option in Controls.OfType<RadioButton>())
                    option.Checked = Convert.ToString(option.Tag) == Convert.ToString(value);
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnCreateControl()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                RadioButton option = new RadioButton { Text = Convert.ToString(Items[i]), Tag = Values[i], Location = new Point(8, 16 + 18 * i), AutoSize = true };
                option.Checked = Convert.ToString(option.Tag) == Convert.ToString(value);
                option.CheckedChanged += (s, e) => { if (option.Checked) Value = option.Tag; };
                Controls.Add(option);
            }
            base.OnCreateControl();
        }
    }

    public class RMSCheckBox : CheckBox
    {
        public string ValueChecked { get; set; }
        public string ValueUnchecked { get; set; }

        public string Value
        {
            get { return Checked ? ValueChecked : ValueUnchecked; }
            set { Checked = value == ValueChecked; }
        }
    }

    /// <summary>Consulta: edita o último de KeyFields no registro do BindingSource; o primeiro toma a coligada do contexto.</summary>
    public class RMSLookup : RMSTextBox
    {
        public BindingSource BindingSource { get; set; }
        public string KeyFields { get; set; }
        public string Action { get; set; }
        public bool Active { get; set; }
        public int AutoCompleteCodeFilterMinChars { get; set; }
        public int AutoCompleteFilterMinChars { get; set; }
        public bool AutoLoadView { get; set; }
        public string DataField { get; set; }
        public DataTable DataTable { get; set; }
        public object FilterEx { get; set; }
        public string LookupField { get; set; }
        public string LookupKeyFields { get; set; }
        public string LookupResultFields { get; set; }
        public string LookupSearchField { get; set; }
        public bool UseDataField { get; set; }

        private string[] Keys
        {
            get { return KeyFields.Split(';'); }
        }

        private DataRow Row
        {
            get { return (BindingSource?.Current as DataRowView)?.Row; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (BindingSource != null && DataBindings.Count == 0)
                DataBindings.Add("Text", BindingSource, Keys.Last(), true, DataSourceUpdateMode.OnPropertyChanged, DBNull.Value);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (Row != null && Text != string.Empty && Row[Keys[0]] == DBNull.Value)
                Row[Keys[0]] = RMSSession.Context.CodColigada;
        }

        public new void Clear()
        {
            Text = string.Empty;
            if (Row != null)
                foreach (string key in Keys)
                    Row[key] = DBNull.Value;
        }
    }

    public class RMSTabControl : TabControl, ISupportInitialize
    {
        void ISupportInitialize.BeginInit()
        {
            SuspendLayout();
        }

        void ISupportInitialize.EndInit()
        {
            ResumeLayout();
        }
    }

    public class RMSBindingSource : BindingSource
    {
        public event EventHandler AfterRead;

        public void OnAfterRead()
        {
            AfterRead?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RMSToolBar : FlowLayoutPanel
    {
        public ToolBar CustomToolBar { get; } = new ToolBar();

        public Button AddButton(string text, Action click)
        {
            Button button = new Button { Text = text, Name = "btn" + text, AutoSize = true };
            button.Click += (s, e) => click();
            Controls.Add(button);
            return button;
        }
    }

    /// <summary>Tela de edição de um registro do servidor de dados: OK grava e fecha, Salvar grava, Cancelar fecha.</summary>
    public class RMSFormEdit : Form
    {
        protected RMSToolBar toolBar = new RMSToolBar { Dock = DockStyle.Top };
        protected Panel panelClient = new Panel { Dock = DockStyle.Fill };
        protected RMSTabControl tabControl = new RMSTabControl { Dock = DockStyle.Fill };
        protected TabPage pageMain = new TabPage();
        protected RMSBindingSource bindingSource = new RMSBindingSource();
        private IRMSDataServer dataServer;

        public RMSFormEdit()
        {
            toolBar.Controls.Add(toolBar.CustomToolBar);
            toolBar.AddButton("OK", () => { Save(); Close(); });
            toolBar.AddButton("Cancelar", Close);
            toolBar.AddButton("Salvar", Save);
            tabControl.TabPages.Add(pageMain);
            panelClient.Controls.Add(tabControl);
            Controls.Add(panelClient);
            Controls.Add(toolBar);
        }

        public void ReadRecord(IRMSDataServer server, object[] primaryKey)
        {
            dataServer = server;
            server.ReadRecord((DataSet)bindingSource.DataSource, primaryKey);
            bindingSource.OnAfterRead();
        }

        public void Save()
        {
            ValidateChildren(ValidationConstraints.None);
            bindingSource.EndEdit();
            dataServer.SaveRecord((DataSet)bindingSource.DataSource);
        }
    }

    public abstract class RMSActionMasterView
    {
        public string DataServerName { get; set; }
        public string FormName { get; set; }
        public bool AllowInsert { get; set; }
        public bool AllowDelete { get; set; }
        public bool AllowEdit { get; set; }
        public string Filter { get; private set; }
        public object[] FilterParams { get; private set; }
        public RMSFormEdit Form { get; private set; }

        public RMSContext Context
        {
            get { return RMSSession.Context; }
        }

        public void SetFilter(string filter, object[] filterParams)
        {
            Filter = filter;
            FilterParams = filterParams;
        }

        public void Execute()
        {
            DoExecute();
        }

        protected abstract void DoExecute();

        /// <summary>Abre a tela FormName no registro da chave, lido pelo servidor DataServerName.</summary>
        protected void DoExecute(object[] primaryKey)
        {
            Form = (RMSFormEdit)Activator.CreateInstance(RMSBroker.FindType(FormName));
            Form.Show();
            Form.ReadRecord(RMSBroker.CreateServer<IRMSDataServer>(DataServerName), primaryKey);
        }
    }

    public class RMSWizardTop : Panel
    {
        private readonly Label msg1 = new Label { Dock = DockStyle.Top, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label msg2 = new Label { Dock = DockStyle.Fill };

        public RMSWizardTop()
        {
            Controls.Add(msg2);
            Controls.Add(msg1);
        }

        public string StepMsg1
        {
            get { return msg1.Text; }
            set { msg1.Text = value; }
        }

        public string StepMsg2
        {
            get { return msg2.Text; }
            set { msg2.Text = value; }
        }
    }

    /// <summary>Assistente de um processo: Executar o executa e mostra o resultado, Fechar fecha.</summary>
    public class RMSFormParamsProc : Form
    {
        protected RMSWizardTop pnlTop1 = new RMSWizardTop { Dock = DockStyle.Top, Height = 60 };
        protected RMSTabControl tbcWizard = new RMSTabControl { Dock = DockStyle.Fill };
        protected TabPage tabStep0 = new TabPage("Início");
        protected TabPage tabStep1 = new TabPage("Parâmetros");
        protected TabPage tabStepN = new TabPage("Resultado");
        protected Panel pnlStep0 = new Panel { Dock = DockStyle.Fill };
        protected Panel pnlStepN = new Panel { Dock = DockStyle.Fill };
        protected Panel pnlWizard = new Panel { Dock = DockStyle.Fill };
        protected RMSToolBar pnlButtons = new RMSToolBar { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
        private readonly TextBox result = new TextBox { Name = "txtResult", Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public RMSFormParamsProc()
        {
            pnlButtons.AddButton("Fechar", Close);
            pnlButtons.AddButton("Executar", Execute);
            pnlStep0.Controls.Add(pnlTop1);
            pnlStepN.Controls.Add(result);
            tabStep0.Controls.Add(pnlStep0);
            tabStepN.Controls.Add(pnlStepN);
            tbcWizard.TabPages.AddRange(new[] { tabStep0, tabStepN });
            pnlWizard.Controls.Add(tbcWizard);
            Controls.Add(pnlWizard);
            Controls.Add(pnlButtons);
        }

        /// <summary>Nome do processo que o assistente executa.</summary>
        public string ProcessName { get; set; }

        public void Execute()
        {
            RMSProcess process = RMSBroker.CreateServer<RMSProcess>(ProcessName);
            process.Execute(new List<object[]>());
            result.Text = process.Report();
            tbcWizard.SelectedTab = tabStepN;
        }
    }
}
