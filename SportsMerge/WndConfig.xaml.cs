/*
 * A WPF settings dialog that collects a serial port and baud rate, and carries team names,
 * nine-entry player arrays, pitchers and many integer properties that the caller can set before
 * showing it and read afterwards. The constructor lists the machine's serial ports and preselects
 * baud index 1. The window becomes its own DataContext once loaded. OnOK copies the selections
 * into Port, BaudRate and BaudIdx and closes with DialogResult true.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace SportsMerge
{
    /// <summary>
    /// WndConfig.xaml に対する相互作用ロジック
    /// </summary>
    public partial class WndConfig : Window
    {
        private string serial_port;
        public string HomeTeamName { get; set; }
        public string[] HomePlayer { get; set; }
        public string HomePitcher { get; set; }
        public string AwayTeamName { get; set; }
        public string[] AwayPlayer { get; set; }
        public string AwayPitcher { get; set; }

        public int BaudIdx { get; set; }
        public int BaudRate { get; set; }
        public int Baud
        {
            set
            {
                cmbSerialB.SelectedIndex = value;
            }
        }
        /// <summary>
        /// The setter ignores names missing from the detected port list, so a port that is no
        /// longer present leaves serial_port unchanged (null if never set).
        /// </summary>
        public string Port
        {
            set
            {
                if (cmbSerialPort.Items.Contains(value))
                {
                    serial_port = value;
                    cmbSerialPort.SelectedValue = serial_port;
                }
            }
            get { return serial_port; }
        }
        public int awayTeamC { get; set; }
        public int awayTotalScoreCountC { get; set; }
        public int awayHCountC { get; set; }
        public int awayECountC { get; set; }
        public int awayBCountC { get; set; }
        public int homeTeamC { get; set; }
        public int homeTotalScoreCountC { get; set; }
        public int homeHCountC { get; set; }
        public int homeECountC { get; set; }
        public int homeBCountC { get; set; }
        public int ScoreC { get; set; }
        public int BC { get; set; }
        public int SC { get; set; }
        public int OC { get; set; }
        public int HC { get; set; }
        public int EC { get; set; }
        public int FCC { get; set; }
        public int nowPlayerC { get; set; }
        public int playerC { get; set; }
        public int pitcherC { get; set; }

        public int attackC { get; set; }
        public int nowinningC { get; set; }

        public WndConfig()
        {
            InitializeComponent();

            HomePlayer = new string[9];
            AwayPlayer = new string[9];

            // Empty strings rather than nulls, so readers of the arrays get no null entries.
            for (int i = 0; i < 9; i++)
            {
                HomePlayer[i] = string.Empty;
                AwayPlayer[i] = string.Empty;
            }

            cmbSerialPort.Items.Clear();
            foreach (string port in System.IO.Ports.SerialPort.GetPortNames())
            {
                cmbSerialPort.Items.Add(port);
            }
            cmbSerialB.SelectedIndex = 1;

            // Deferred to Loaded, so bindings first read values the caller assigned after
            // construction.
            Loaded += (s, e) => this.DataContext = this;
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the port from the Port setter is kept.
            if (cmbSerialPort.SelectedIndex >= 0)
            {
                serial_port = cmbSerialPort.SelectedValue.ToString();
            }
            // Non-numeric combo text throws FormatException here, before DialogResult is set, so
            // the dialog stays open.
            BaudRate = Int32.Parse(cmbSerialB.Text);

            //baudIdxには選択した順番が入ります。
            BaudIdx = cmbSerialB.SelectedIndex;

            DialogResult = true;
            this.Close();
        }
    }
}
