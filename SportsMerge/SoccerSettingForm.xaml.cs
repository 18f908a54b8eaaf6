/*
 * Dialog that gathers the serial port, baud rate, names, clock start and end minutes, and color
 * indexes for SoccerForm. The caller sets the properties before ShowDialog, and reads them back
 * only when the dialog result is true. Setting_OK checks the input, copies the control values into
 * the properties and sets the result.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SportsMerge
{
    public partial class SoccerSettingForm : Window
    {
        public string ClassName { get; set; }
        public string HomeTeamName { get; set; }
        public string AwayTeamName { get; set; }
        public int sm { get; set; }
        public int em { get; set; }
        public int ClassColor { get; set; }
        public int HomeColor { get; set; }
        public int AwayColor { get; set; }
        public int TimeColor { get; set; }
        public int HomeTColor { get; set; }
        public int AwayTColor { get; set; }
        public int FirstColor { get; set; }
        public int SecondColor { get; set; }
        public int ExtraColor { get; set; }
        public int HomeFColor { get; set; }
        public int HomeSColor { get; set; }
        public int HomeEColor { get; set; }
        public int AwayFColor { get; set; }
        public int AwaySColor { get; set; }
        public int AwayEColor { get; set; }
        public int Baud { get; set; }

        public int BaudIdx { get; set; }

        /// <summary>
        /// Brush for the class name color, looked up in ColorTable; ClassColor must be 0 to 6.
        /// </summary>
        public Brush S_CLASS_COLOR
        {
            get
            {
                return ColorTable[ClassColor];
            }
        }

        Brush[] ColorTable = new Brush[]
        { Brushes.White, Brushes.Red, Brushes.Yellow, Brushes.Green, Brushes.Cyan, Brushes.Blue, Brushes.Pink };

        public string Serial_Port;
        /// <summary>
        /// A port name is accepted only if it is in the list of present ports; otherwise the value
        /// is ignored and Serial_Port keeps its old value.
        /// </summary>
        public string Port
        {
            get
            {
                return Serial_Port;
            }
            set
            {
                if (cmb_SerialPort.Items.Contains(value))
                {
                    Serial_Port = value;
                    cmb_SerialPort.SelectedValue = this.Serial_Port;
                }
            }
        }

        /// <summary>
        /// Write-only; it sets the baud combo box by index.
        /// </summary>
        public int SetBaudIdx { set { cmbSerialB.SelectedIndex = value; } }

        public SoccerSettingForm()
        {
            InitializeComponent();

            cmb_SerialPort.Items.Clear();

            foreach (var item in SerialPort.GetPortNames())
            {
                cmb_SerialPort.Items.Add(item);
            }

            // Start minutes run from 0 to 90 and end minutes from 1 to 90, so an end of 0 can't be
            // picked.
            for (int i = 0; i <= 90; i++)
            {
                cmb_sm.Items.Add(i);
                if (i != 0)
                    cmb_em.Items.Add(i);
            }

            cmb_sm.SelectedValue = 0;
            cmb_em.SelectedValue = 90;

            // DataContext is set on Loaded so bindings see the values the caller assigned after
            // construction.
            Loaded += (s, e) => this.DataContext = this;
        }

        private void Setting_OK(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txt_ClassName.Text) ||
                string.IsNullOrEmpty(txt_HomeTeam.Text) ||
                string.IsNullOrEmpty(txt_AwayTeam.Text) ||
                string.IsNullOrEmpty(cmb_sm.Text) ||
                string.IsNullOrEmpty(cmb_em.Text))
            {
                MessageBox.Show("모두입력하세요.", "ERROR");
                return;
            }

            // Serial_Port is overwritten only when a port is selected; otherwise it keeps the
            // value set through Port.
            if(cmb_SerialPort.SelectedIndex >= 0)
            {
                this.Serial_Port = cmb_SerialPort.SelectedValue.ToString();
            }
            this.ClassName = txt_ClassName.Text;
            this.HomeTeamName = txt_HomeTeam.Text;
            this.AwayTeamName = txt_AwayTeam.Text;
            // The start minute must be below the end minute; 45 and 45 is rejected. The names are
            // already assigned by this point, but DialogResult stays unset, so the caller does not
            // read them.
            if (int.Parse(cmb_sm.Text) >= int.Parse(cmb_em.Text))
            {
                MessageBox.Show("종료시간 확인하세요.", "ERROR");
                return;
            }
            this.sm = int.Parse(cmb_sm.Text);
            this.em = int.Parse(cmb_em.Text);
            this.ClassColor = cmb_classColor.SelectedIndex;
            this.HomeColor = cmb_homeColor.SelectedIndex;
            this.AwayColor = cmb_awayColor.SelectedIndex;
            this.TimeColor = cmb_timeColor.SelectedIndex;
            this.HomeTColor = cmb_homeTColor.SelectedIndex;
            this.AwayTColor = cmb_awayTColor.SelectedIndex;
            this.FirstColor = cmb_firstColor.SelectedIndex;
            this.SecondColor = cmb_secondColor.SelectedIndex;
            this.ExtraColor = cmb_extraColor.SelectedIndex;
            this.HomeFColor = cmb_homeFColor.SelectedIndex;
            this.HomeSColor = cmb_homeSColor.SelectedIndex;
            this.HomeEColor = cmb_homeEColor.SelectedIndex;
            this.AwayFColor = cmb_awayFColor.SelectedIndex;
            this.AwaySColor = cmb_awaySColor.SelectedIndex;
            this.AwayEColor = cmb_awayEColor.SelectedIndex;
            // Baud comes from the combo box text, and its index is kept so the next dialog can
            // reselect it.
            this.Baud = int.Parse(cmbSerialB.Text);
            this.BaudIdx = cmbSerialB.SelectedIndex;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, so SoccerForm keeps
        /// its values.
        /// </summary>
        private void Setting_Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Radio button Tag sets the preset: 1 allows any 0–90 range with the boxes editable, 2
        /// fixes 0–90, 3 fixes 0–45, and 4 fixes 0–30.
        /// </summary>
        private void Chk_m_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as RadioButton;
            if(item != null)
            {
                switch (item.Tag.ToString())
                {
                    case "1":
                        cmb_sm.Text = "0";cmb_em.Text = "90";cmb_sm.IsEnabled = true;cmb_em.IsEnabled = true;
                        break;
                    case "2":
                        cmb_sm.Text = "0"; cmb_em.Text = "90"; cmb_sm.IsEnabled = false; cmb_em.IsEnabled = false; 
                        break;
                    case "3":
                        cmb_sm.Text = "0"; cmb_em.Text = "45"; cmb_sm.IsEnabled = false; cmb_em.IsEnabled = false; 
                        break;
                    case "4":
                        cmb_sm.Text = "0"; cmb_em.Text = "30"; cmb_sm.IsEnabled = false; cmb_em.IsEnabled = false; 
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
