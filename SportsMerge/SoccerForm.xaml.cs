/*
 * Runs a soccer scoreboard window: the bound LibSports Soccer model holds the scores and config,
 * and a 300 ms timer keeps sending that state plus the match clock text as a framed packet over a
 * serial port. A second 100 ms timer drives the clock, which counts from the start minute to the
 * end minute chosen in SoccerSettingForm. That dialog must be accepted before the clock can start,
 * because only then are the port opened and the minute range set. The period button steps the
 * model through first half, second half and the two extra halves, and the score labels change the
 * counts with left and right clicks.
 */
using LibSports;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SportsMerge
{
    public partial class SoccerForm : Window
    {
        /// <summary>
        /// Wall-clock reference for the match clock; it is moved forward one second at a time so
        /// elapsed seconds are counted even if a tick is late.
        /// </summary>
        private DateTime dt;
        private Soccer soccer;
        private SerialPort serialPort;
        /// <summary>
        /// Sends the scoreboard frame every 300 ms for the whole life of the window.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Match clock tick source; it only runs while the clock is started.
        /// </summary>
        private DispatcherTimer timer1 = new DispatcherTimer();

        /// <summary>
        /// Start and end minute from the settings dialog; the clock stops when the minute counter
        /// reaches em.
        /// </summary>
        private int sm { get; set; }
        private int em { get; set; }
        /// <summary>
        /// Elapsed clock minutes and seconds, turned into text by timeSetting.
        /// </summary>
        private int minit { get; set; }
        private int second { get; set; }
        private int baud { get; set; }
        /// <summary>
        /// Clock text in "MM:SS" form that is passed to soccer.Packet on every send.
        /// </summary>
        private string timeV { get; set; }
        private bool timeStopped = true;
        public SoccerForm()
        {
            InitializeComponent();

            soccer = new Soccer("soccer.ini");


            // The send timer starts at once, but each tick returns early until PortOpen has opened
            // a port.
            timer.Interval = TimeSpan.FromMilliseconds(300);
            timer.Tick += Timer_Tick;
            timer.Start();
            timer1.Tick += Timer_Tick1;

            // Labels bind to the model, so changes made through Soccer show on screen.
            DataContext = soccer;
            // Start stays disabled until the settings dialog returns OK.
            btn_timestart.IsEnabled = false;
            Disable();

            string logoPath = AppDomain.CurrentDomain.BaseDirectory + "\\logo.png";
            if (System.IO.File.Exists(logoPath))
            {
                imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(logoPath));
            }
        }

        /// <summary>
        /// Frame layout: 0x02, 0x91, a 2-byte length, 4 key bytes, the scrambled payload, a
        /// checksum byte, then 0x03.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (serialPort == null || !serialPort.IsOpen)
                return;

            List<byte> data = new List<byte>();
            byte checksum = 0x00;
            var packet = soccer.Packet(timeV);

            data.Add(0x02);
            data.Add(0x91);

            // A new random key is made on every frame; its first four bytes are sent in the header
            // so the receiver can undo the XOR.
            var key = Guid.NewGuid().ToByteArray();

            // Each payload byte is XORed with a key byte chosen by its position mod 4: for
            // example, byte 5 gives 5 % 4 = 1 and uses key[3].
            for (int i = 0; i < packet.Length; ++i)
            {
                switch (i % 4)
                {
                    case 0:
                        packet[i] ^= key[1];
                        break;
                    case 1:
                        packet[i] ^= key[3];
                        break;
                    case 2:
                        packet[i] ^= key[0];
                        break;
                    case 3:
                        packet[i] ^= key[2];
                        break;
                }
            }

            // The length counts the 4 key bytes plus the payload, so a 10-byte payload gives 14;
            // BitConverter writes it in the machine's byte order.
            data.AddRange(BitConverter.GetBytes((short)(packet.Length + 4)));
            data.Add(key[0]);
            data.Add(key[1]);
            data.Add(key[2]);
            data.Add(key[3]);

            data.AddRange(packet);

            // The checksum is the byte sum of everything from 0x02 through the payload, wrapping
            // mod 256; the end byte is not included.
            for (int i = 0; i < data.Count; i++)
            {
                checksum += data[i];
            }

            data.Add(checksum);
            data.Add(0x03);
            byte[] sendPacket = data.ToArray();
            try
            {
                serialPort.Write(sendPacket, 0, sendPacket.Length);
            }
            catch(Exception ed)
            {
                // Dropping the port makes later ticks return early, which stops the repeated error
                // boxes until settings are accepted again and PortOpen creates a new port.
                serialPort = null;
                MessageBox.Show(this, ed.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Reopens the port with the current model port name and baud rate, closing it first if it
        /// is open.
        /// </summary>
        protected void PortOpen()
        {
            if (serialPort == null)
                serialPort = new SerialPort();

            if (serialPort.IsOpen)
                serialPort.Close();

            // With no port name, the port stays closed and Timer_Tick sends nothing.
            if (string.IsNullOrEmpty(soccer.SerialPort))
                return;

            // baud is 0 until a dialog result sets it, so 9600 is used as the fallback.
            if (baud == 0)
                baud = 9600;

            serialPort.BaudRate = baud;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.PortName = soccer.SerialPort;
            try
            {
                serialPort.Open();
            }
            catch(Exception ed)
            {
                MessageBox.Show(this, ed.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Left click adds one to the score slot named by the label's Tag, and right click takes
        /// one away; the Tag value is the slot index passed to Soccer.
        /// </summary>
        private void Plus_Click(object sender, MouseButtonEventArgs e)
        {
            Label lbl = sender as Label;

            if(lbl != null)
            {
                if(e.LeftButton == e.ButtonState)
                {
                    // The label reads "연후반" once Btn_class_Click has moved to nowGround 3, so the
                    // extra-time labels are retagged to slots 8 and 9; the period and reset
                    // handlers set them back to 5 and 6.
                    if(lbl_extraround.Content.ToString() == "연후반")
                    {
                        if (lbl.Name == "lbl_homeextrascore")
                            lbl.Tag = 8;
                        else if (lbl.Name == "lbl_awayextrascore")
                            lbl.Tag = 9;
                    }

                    // The shown value is capped at 99.
                    if (int.Parse(lbl.Content.ToString()) >= 99)
                        return;

                    soccer.ScorePlus(int.Parse(lbl.Tag.ToString()));
                    return;
                }

                if(e.RightButton == e.ButtonState)
                {
                    if (lbl_extraround.Content.ToString() == "연후반")
                    {
                        if (lbl.Name == "lbl_homeextrascore")
                            lbl.Tag = 8;
                        else if (lbl.Name == "lbl_awayextrascore")
                            lbl.Tag = 9;
                    }

                    // The shown value never goes below 0.
                    if (lbl.Content.ToString().Equals("0"))
                        return;

                    soccer.ScoreMinus(int.Parse(lbl.Tag.ToString()));
                }
            }
        }

        /// <summary>
        /// Toggles the clock. While it runs, the settings, period and reset buttons are disabled so
        /// the minute range and period can't change under it.
        /// </summary>
        private void Btn_timestart_Click(object sender, RoutedEventArgs e)
        {
            timer1.Interval = TimeSpan.FromMilliseconds(100);
            if (timeStopped)
            {
                // Resetting the reference to now means the first second counts at the next
                // wall-clock second boundary.
                dt = DateTime.Now;
                txt_timestart.Text = "시간정지";
                btn_setting.IsEnabled = false;
                btn_class.IsEnabled = false;
                btn_reset.IsEnabled = false;
                btn_reset.IsEnabled = false;
                timeStopped = false;
                timer1.Start();
            }
            else
            {
                txt_timestart.Text = "시간시작";
                btn_setting.IsEnabled = true;
                btn_class.IsEnabled = true;
                btn_reset.IsEnabled = true;
                btn_reset.IsEnabled = true;
                timeStopped = true;
                timer1.Stop();
            }
        }

        /// <summary>
        /// Each time the wall-clock second differs from dt, dt moves forward exactly one second, so
        /// a late tick catches up one second per tick. For example, dt at 10:00:05.2 and now at
        /// 10:00:06.0 gives dt 10:00:06.2 and second + 1.
        /// </summary>
        private void Timer_Tick1(object sender, EventArgs e)
        {
            DateTime dt1 = DateTime.Now;
            if(dt.Second != dt1.Second)
            {
                dt = dt.AddSeconds(1);
                second++;
                // After 60 seconds the minute goes up; reaching em stops the clock and disables
                // start until the settings dialog is accepted again.
                if(second == 60)
                {
                    second = 0;
                    minit++;
                    if (minit == em)
                    {
                        timer1.Stop();
                        btn_setting.IsEnabled = true;
                        btn_class.IsEnabled = true;
                        btn_reset.IsEnabled = true;
                        btn_reset.IsEnabled = true;
                        btn_timestart.IsEnabled = false;
                        txt_timestart.Text = "시간시작";
                        timeStopped = true;
                    }
                }
                timeSetting();
            }
        }

        /// <summary>
        /// Builds timeV and the clock label. The digit count comes from Log10: 7 gives 1.84, so 1
        /// digit and "07"; 12 gives 2.07, so 2 digits and "12".
        /// </summary>
        private void timeSetting()
        {
            if ((int)(Math.Log10(minit) + 1) != 2)
            {
                timeV = "0" + minit.ToString();
            }
            else
            {
                timeV = minit.ToString();
            }

            if ((int)(Math.Log10(second) + 1) != 2)
            {
                timeV += ":0" + second.ToString();
            }
            else
            {
                timeV += ":" + second.ToString();
            }

            lbl_time.Content = timeV;
        }

        /// <summary>
        /// Moves through the periods in order: -1 (after reset) to 0, then 1, 2 and 3, and from 3
        /// back to 0 with all scores reset. Each step clears that period's scores in the model and
        /// enables its score labels.
        /// </summary>
        private void Btn_class_Click(object sender, RoutedEventArgs e)
        {
            switch (soccer.nowGround)
            {
                case -1:
                    Disable();
                    soccer.nowGround = 0;
                    lbl_homefirstscore.IsEnabled  = true;
                    lbl_awayfirstscore.IsEnabled = true;
                    soccer.homeFirstScore = 0;
                    soccer.awayFirstScore = 0;
                    soccer.Score_Up();
                    break;
                case 0:
                    soccer.nowGround = 1;
                    lbl_homesecondscore.IsEnabled = true;
                    lbl_awaysecondscore.IsEnabled = true;
                    soccer.homeSecondScore = 0;
                    soccer.awaySecondScore = 0;
                    soccer.Score_Up();
                    break;
                case 1:
                    lbl_extraround.Content = "연전반";
                    soccer.nowGround = 2;
                    lbl_homeextrascore.IsEnabled = true;
                    lbl_awayextrascore.IsEnabled = true;
                    soccer.homeExtraScore = 0;
                    soccer.awayExtraScore = 0;
                    soccer.homeExtraFScore = 0;
                    soccer.awayExtraFScore = 0;
                    soccer.Score_Up();
                    break;
                // Extra-time labels stay enabled from the previous step; only the label text and
                // tags separate the two extra halves.
                case 2:
                    lbl_extraround.Content = "연후반";
                    soccer.nowGround = 3;
                    soccer.homeExtraSScore = 0;
                    soccer.awayExtraSScore = 0;
                    soccer.Score_Up();
                    break;
                case 3:
                    soccer.Score_Reset();
                    soccer.nowGround = 0;
                    Disable();
                    lbl_homefirstscore.IsEnabled = true;
                    lbl_awayfirstscore.IsEnabled = true;
                    lbl_homeextrascore.Tag = 5;
                    lbl_awayextrascore.Tag = 6;
                    soccer.Score_Up();
                    break;
                default:
                    break;
            }
        }

        private void Disable()
        {
            lbl_homefirstscore.IsEnabled = false;
            lbl_awayfirstscore.IsEnabled = false;
            lbl_homesecondscore.IsEnabled = false;
            lbl_awaysecondscore.IsEnabled = false;
            lbl_homeextrascore.IsEnabled = false;
            lbl_awayextrascore.IsEnabled = false;
        }

        private void Btn_reset_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation, then sets every score to -1 and the period to -1, so the next
            // period click starts again from the first half.
            if (MessageBox.Show("초기화 하시겠습니까?", "취소", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                soccer.homeFirstScore = -1;
                soccer.awayFirstScore = -1;
                soccer.homeSecondScore = -1;
                soccer.awaySecondScore = -1;
                soccer.homeExtraFScore = -1;
                soccer.homeExtraSScore = -1;
                soccer.awayExtraFScore = -1;
                soccer.awayExtraSScore = -1;
                soccer.homeExtraScore = -1;
                soccer.awayExtraScore = -1;
                lbl_homeextrascore.Tag = 5;
                lbl_awayextrascore.Tag = 6;
                soccer.nowGround = -1;
                // The minute range must be chosen again through the settings dialog before the
                // clock can start.
                btn_timestart.IsEnabled = false;
                soccer.ScoreReset();
                Disable();
                minit = 0;
                second = 0;
                timeSetting();
                MessageBox.Show("시간을 다시 선택하세요.", "INFO");
            }
        }

        /// <summary>
        /// Fills the dialog with the current model values, and on OK copies the results back into
        /// the model, reopens the port and sets the clock to the start minute.
        /// </summary>
        private void Btn_setting_Click(object sender, RoutedEventArgs e)
        {
            SoccerSettingForm sof = new SoccerSettingForm();
            sof.Owner = this;
            sof.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            sof.Port = soccer.SerialPort;
            sof.SetBaudIdx = soccer.BaudIdx;
            sof.ClassName = soccer.CLASS_NAME;
            sof.HomeTeamName = soccer.HOME_NAME;
            sof.AwayTeamName = soccer.AWAY_NAME;
            sof.ClassColor = soccer.classNameColorIdx;
            sof.HomeColor = soccer.homeNameColorIdx;
            sof.AwayColor = soccer.awayNameColorIdx;
            sof.TimeColor = soccer.timeColorIdx;
            sof.HomeTColor = soccer.homeTColorIdx;
            sof.AwayTColor = soccer.awayTColorIdx;
            sof.FirstColor = soccer.firstColorIdx;
            sof.SecondColor = soccer.secondColorIdx;
            sof.ExtraColor = soccer.extraColorIdx;
            sof.HomeFColor = soccer.homeFColorIdx;
            sof.HomeSColor = soccer.homeSColorIdx;
            sof.HomeEColor = soccer.homeEColorIdx;
            sof.AwayFColor = soccer.awayFColorIdx;
            sof.AwaySColor = soccer.awaySColorIdx;
            sof.AwayEColor = soccer.awayEColorIdx;


            if (sof.ShowDialog() == true)
            {
                btn_timestart.IsEnabled = true;
                soccer.SerialPort = sof.Port;
                baud = sof.Baud;
                soccer.BaudIdx = sof.BaudIdx;
                // Called after the port name and baud are set so the reopened port uses the new
                // values.
                this.PortOpen();
                soccer.CLASS_NAME = sof.ClassName;
                soccer.HOME_NAME = sof.HomeTeamName;
                soccer.AWAY_NAME = sof.AwayTeamName;
                sm = sof.sm;
                minit = sm;
                em = sof.em;
                soccer.ClassNameColor = sof.ClassColor;
                soccer.HomeNameColor = sof.HomeColor;
                soccer.AwayNameColor = sof.AwayColor;
                soccer.TimeColor = sof.TimeColor;
                soccer.HomeTColor = sof.HomeTColor;
                soccer.AwayTColor = sof.AwayTColor;
                soccer.FirstColor = sof.FirstColor;
                soccer.SecondColor = sof.SecondColor;
                soccer.ExtraColor = sof.ExtraColor;
                soccer.HomeFColor = sof.HomeFColor;
                soccer.HomeSColor = sof.HomeSColor;
                soccer.HomeEColor = sof.HomeEColor;
                soccer.AwayFColor = sof.AwayFColor;
                soccer.AwaySColor = sof.AwaySColor;
                soccer.AwayEColor = sof.AwayEColor;

                // The label is written here, but the timeSetting call below writes it again along
                // with timeV using second = 0.
                if ((int)(Math.Log10(sm) + 1) != 2)
                {
                    lbl_time.Content = "0" + sm.ToString() + ":00";
                }
                else
                {
                    lbl_time.Content = sm.ToString() + ":00";
                }

                second = 0;
                timeSetting();
            }
        }

        private void Btn_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Timers stop first so no send tick writes while the port is being closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            timer1.Stop();
            timer.Stop();
            if (serialPort != null && serialPort.IsOpen)
            {
                // Sends a zero-length 0xA0 frame before closing; its checksum is 0x02 + 0xA0 =
                // 0xA2.
                List<byte> data = new List<byte>();
                byte checksum = 0x00;

                data.Add(0x02);
                data.Add(0xA0);
                data.AddRange(BitConverter.GetBytes((short)0));

                for (int i = 0; i < data.Count; i++)
                {
                    checksum += data[i];
                }

                data.Add(checksum);
                data.Add(0x03);
                byte[] sendPacket = data.ToArray();
                serialPort.Write(sendPacket, 0, sendPacket.Length);
                serialPort.Close();
            }

            // Saves the model config whether or not a port was open.
            soccer?.SaveConfig();
            base.OnClosed(e);
        }
    }
}
