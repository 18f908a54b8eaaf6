/*
 * Settings dialog for the team names, serial port and baud rate, which carries the color values
 * through unchanged. The caller fills the properties in an object initializer, which runs after
 * the constructor has listed the available ports. Setting_OK validates the input, copies the combo
 * and text box values into the properties and sets DialogResult so that ShowDialog returns true.
 */
using System;
using System.IO.Ports;
using System.Windows;
namespace SportsMerge
{
    /// <summary>
    /// WndBadmintonSetting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WndBadmintonSetting : Window
    {
        public string serial_port { get; set; }
        public int BaudIdx { get; set; } = 0;

        public string team1_name { get; set; }
        public string team2_name { get; set; }

        public int team1_name_color { get; set; }
        public int team2_name_color { get; set; }

        public int setScore_color { get; set; }

        public int team1_score_color { get; set; }
        public int team2_score_color { get; set; }

        public int round_color { get; set; }
        public int attack_color { get; set; }

        public int team1_set_color { get; set; }
        public int team2_set_color { get; set; }

        public int day_color { get; set; }
        public int time_color { get; set; }

        /// <summary>
        /// Ignores names that are not among the ports found at construction, leaving serial_port
        /// null and the first port selected.
        /// </summary>
        public string Port
        {
            get { return serial_port; }
            set
            {
                if (cmb_serialPort.Items.Contains(value))
                {
                    serial_port = value;
                    cmb_serialPort.SelectedValue = serial_port;
                }
            }
        }

        /// <summary>
        /// Write-only; it stores the index and selects the matching baud combo entry.
        /// </summary>
        public int Baud
        {
            set
            {
                BaudIdx = value;
                cmb_baud.SelectedIndex = BaudIdx;
            }
        }

        public WndBadmintonSetting()
        {
            InitializeComponent();

            cmb_serialPort.Items.Clear();
            foreach (var v in SerialPort.GetPortNames())
            {
                cmb_serialPort.Items.Add(v);
            }

            if(cmb_serialPort.Items.Count > 0)
            {
                cmb_serialPort.SelectedIndex = 0;
            }

            // Set after loading, so bindings see the values the caller assigned in its
            // initializer.
            Loaded += (s, e) => DataContext = this;
        }

        private void Setting_OK(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txt_team1.Text) || string.IsNullOrEmpty(txt_team2.Text))
            {
                MessageBox.Show("팀명을 모두 입력 하세요.", "INFO");
                return;
            }

            if (cmb_serialPort.SelectedItem == null)
            {
                MessageBox.Show("선택 포트가 없습니다.", "INFO");
                return;
            }

            serial_port = cmb_serialPort.SelectedValue.ToString();
            BaudIdx = cmb_baud.SelectedIndex;
            team1_name = txt_team1.Text;
            team2_name = txt_team2.Text;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, so the caller leaves
        /// its settings unchanged.
        /// </summary>
        private void Setting_Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
