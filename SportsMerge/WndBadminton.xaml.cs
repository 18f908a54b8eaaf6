/*
 * Drives a badminton scoreboard window that sends the score state out over a serial port. A
 * LibSports.Badminton object loaded from Badminton.ini holds the scores, names, colors and port
 * settings, and it is also the window's binding source. A timer fires every PacketInterval ms.
 * Once PortOpen has opened the port, each tick sends either the time data or a masked, checksummed
 * frame built from BM.Packet(). The settings dialog edits BM and then reopens the port, and
 * closing the window sends a final zero-length frame before closing the port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SportsMerge
{
    /// <summary>
    /// wndBadminton.xaml에 대한 상호 작용 논리
    /// </summary>
    /// 
    public partial class WndBadminton : Window
    {
        private LibSports.Badminton BM;
        /// <summary>
        /// Stays null until the settings dialog is confirmed. PortWrite sets it back to null on a
        /// write error, which silences the timer until PortOpen runs again.
        /// </summary>
        private SerialPort serialPort = null;
        private DispatcherTimer timerPacket = new DispatcherTimer();
        /// <summary>
        /// Selectable baud rates; BM.BaudIdx and the dialog's baud combo index into this list, so
        /// they must stay within 0 to 5.
        /// </summary>
        private List<int> baList = new List<int> { 4800, 9600, 19200, 38400, 57600, 115200 };
        /// <summary>
        /// Set to BM.TimeCount * 2 on each successful open; while it is positive, packet_Tick
        /// alternates time-data and score frames.
        /// </summary>
        int timeCount = 0;
        public WndBadminton()
        {
            InitializeComponent();

            BM = new LibSports.Badminton("Badminton.ini");

            // The timer runs from construction, but each tick returns at once until a port is
            // open.
            timerPacket.Interval = TimeSpan.FromMilliseconds(BM.PacketInterval);
            timerPacket.Tick += packet_Tick;
            timerPacket.Start();

            string strImageFile = AppDomain.CurrentDomain.BaseDirectory + "\\logo.png";
            if (File.Exists(strImageFile))
            {
                imgLogo.Source = new BitmapImage(new Uri(strImageFile));
            }

            DataContext = BM;
        }

        private void packet_Tick(object sender, EventArgs e)
        {
            if (serialPort == null || !serialPort.IsOpen)
            {
                return;
            }

            // The decrement happens before the parity test. With TimeCount 3, timeCount starts at
            // 6 and successive ticks leave 5, 4, 3, 2, 1, 0: odd values fall through to a score
            // frame and even values send time data, so three time frames interleave with three
            // score frames before the countdown stops.
            if (timeCount > 0 && timeCount-- > 0 && (timeCount % 2) == 0)
            {
                var timedata = BM.GetTimeData();
                PortWrite(timedata);
                return;
            }

            List<byte> sendata = new List<byte>();
            byte checksum = 0;

            var packet = BM.Packet();
            sendata.Add(0x02);
            sendata.Add(0x94);
            // A fresh random GUID is made for each frame. Only its first four bytes serve as the
            // XOR mask, and they are written into the header.
            var mask = Guid.NewGuid().ToByteArray();

            // Payload byte i is XORed with mask[1], mask[3], mask[0], mask[2] for i % 4 = 0 to 3,
            // an order that differs from the order the mask bytes are written below. The packet
            // array is altered in place.
            for (int i = 0; i < packet.Length; i++)
            {
                switch (i % 4)
                {
                    case 0:
                        packet[i] = (byte)(packet[i] ^ mask[1]);
                        break;
                    case 1:
                        packet[i] = (byte)(packet[i] ^ mask[3]);
                        break;
                    case 2:
                        packet[i] = (byte)(packet[i] ^ mask[0]);
                        break;
                    case 3:
                        packet[i] = (byte)(packet[i] ^ mask[2]);
                        break;
                }
            }

            // The length counts the four mask bytes plus the payload, so a 10-byte packet gives
            // 14. BitConverter writes it in the machine's byte order.
            sendata.AddRange(BitConverter.GetBytes((short)(packet.Length + 4)));
            sendata.Add(mask[0]);
            sendata.Add(mask[1]);
            sendata.Add(mask[2]);
            sendata.Add(mask[3]);
            sendata.AddRange(packet);
            // The checksum is the byte sum, wrapping modulo 256, of everything from the leading
            // 0x02 through the last payload byte; the trailing 0x03 is not included.
            foreach (var v in sendata)
            {
                checksum += v;
            }
            sendata.Add(checksum);
            sendata.Add(0x03);

            var buffer = sendata.ToArray();
            PortWrite(buffer);
        }

        /// <summary>
        /// Writes the whole buffer. On any exception it drops the port reference and shows the
        /// error, so later ticks skip sending until PortOpen runs.
        /// </summary>
        private void PortWrite(byte[] buffer)
        {
            try
            {
                serialPort.Write(buffer, 0, buffer.Length);
            }
            catch (Exception ex)
            {
                serialPort = null;
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens the settings dialog prefilled from BM. Only on OK are the values copied back, the
        /// colors applied through SetColorChange, and the port reopened with the new name and baud.
        /// </summary>
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            var setting = new WndBadmintonSetting()
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                team1_name = BM.TEAM1_NAME,
                team2_name = BM.TEAM2_NAME,
                Port = BM.SerialPort,
                Baud = BM.BaudIdx,
                team1_name_color = BM.team1_name_color,
                team2_name_color = BM.team2_name_color,
                setScore_color = BM.setScore_color,
                team1_score_color = BM.team1_score_color,
                team2_score_color = BM.team2_score_color,
                round_color = BM.round_color,
                attack_color = BM.attack_color,
                team1_set_color = BM.team1_set_color,
                team2_set_color = BM.team2_set_color,
                day_color = BM.day_color,
                time_color = BM.time_color
            };
            if(setting.ShowDialog() == true)
            {
                BM.TEAM1_NAME = setting.team1_name;
                BM.TEAM2_NAME = setting.team2_name;
                BM.SerialPort = setting.serial_port;
                BM.BaudIdx = setting.BaudIdx;
                BM.team1_name_color = setting.team1_name_color;
                BM.team2_name_color = setting.team2_name_color;
                BM.setScore_color = setting.setScore_color;
                BM.team1_score_color = setting.team1_score_color;
                BM.team2_score_color = setting.team2_score_color;
                BM.round_color = setting.round_color;
                BM.attack_color = setting.attack_color;
                BM.team1_set_color = setting.team1_set_color;
                BM.team2_set_color = setting.team2_set_color;
                BM.day_color = setting.day_color;
                BM.time_color = setting.time_color;

                BM.SetColorChange();

                PortOpen();
            }
        }

        /// <summary>
        /// Reuses the existing SerialPort or creates one, and closes it if it is open. It leaves
        /// the port closed when BM has no port name; otherwise it opens 8N1 at the chosen baud and
        /// restarts the time-data countdown.
        /// </summary>
        protected void PortOpen()
        {
            if (serialPort == null)
            {
                serialPort = new SerialPort();
            }

            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }

            if (string.IsNullOrEmpty(BM.SerialPort))
            {
                return;
            }

            serialPort.BaudRate = baList[BM.BaudIdx];
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.PortName = BM.SerialPort;
            try
            {
                serialPort.Open();
                Title = string.Format("배드민턴 {0}/{1}", BM.SerialPort, baList[BM.BaudIdx]);
                timeCount = BM.TimeCount * 2;
            }
            catch (Exception ex)
            {
                Title = "배드민턴";
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Set_Click(object sender, RoutedEventArgs e)
        {
            BM.SET_Save();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("전체 초기화 하시겠습니까?", "INFO", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                BM.Reset();
            }
        }

        /// <summary>
        /// The label's Tag must hold an integer that is passed to BM. A left press adds and a right
        /// press subtracts; if both buttons are held, the left check wins.
        /// </summary>
        private void Plus_Click(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Label label = sender as System.Windows.Controls.Label;
            if (label != null)
            {
                if (e.LeftButton == e.ButtonState)
                {
                    BM.Plus_Click(int.Parse(label.Tag.ToString()));
                }
                else if (e.RightButton == e.ButtonState)
                {
                    BM.Minus_Click(int.Parse(label.Tag.ToString()));
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stopped first so that no tick writes to the port while it is being shut down.
            timerPacket.Stop();

            if (serialPort != null && serialPort.IsOpen)   // Reset Sending
            {
                List<byte> sendata = new List<byte>();
                byte checksum = 0x00;

                sendata.Add(0x02);
                sendata.Add(0xA0);
                // Zero length with no payload, so the frame is 02 A0 00 00 A2 03, because the
                // checksum is 0x02 + 0xA0 = 0xA2.
                sendata.AddRange(BitConverter.GetBytes((short)0));
                foreach (var v in sendata)
                {
                    checksum += v;
                }
                sendata.Add(checksum);
                sendata.Add(0x03);

                var buffer = sendata.ToArray();
                serialPort.Write(buffer, 0, buffer.Length);

                serialPort.Close();
            }

            if (BM != null)
            {
                BM.SaveConfig();
            }

            base.OnClosed(e);
        }
    }
}
