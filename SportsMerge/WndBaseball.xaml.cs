/*
 * Drives a baseball scoreboard window: mouse clicks on labels and toggle buttons adjust counts and
 * player state in a shared Baseball model, and a timer sends that model's packet out a serial port
 * twice a second. The constructor loads settings from baseball.config, opens the port, starts the
 * timer and binds the window to the model. Each frame is XOR-masked with a fresh random key and
 * framed with a length, checksum and end byte. The setup dialog swaps settings both ways and
 * reopens the port. Closing sends a short closing frame, then saves and disposes the model.
 */
using LibSports;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SportsMerge
{
    /// <summary>
    /// WndBaseball.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WndBaseball : Window
    {
        /// <summary>
        /// Shared game model; every handler mutates it and then asks it to refresh colors, and the
        /// timer serializes it.
        /// </summary>
        Baseball baseball;
        /// <summary>
        /// Null when no port object exists yet or after a failed write; each tick checks for null
        /// or closed before sending.
        /// </summary>
        SerialPort serialPort;
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Overwritten in the constructor and after setup, so 9600 only matters before the config
        /// is read.
        /// </summary>
        int baudRate = 9600;

        public WndBaseball()
        {
            InitializeComponent();

            baseball = new Baseball("baseball.config");
            // BaudIdx picks from this table, so it must be 0 to 5 or the lookup throws; for
            // example an index of 1 gives 9600.
            baudRate = new[] { 4800, 9600, 19200, 38400, 57600, 115200 }[baseball.BaudIdx];
            // The port is opened before the timer starts, so the first tick can already send.
            PortOpen();

            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += Timer_Tick;
            timer.Start();

            DataContext = baseball;

            // The logo is optional; with no logo.png beside the executable the image is simply
            // left empty.
            string imgfn = AppDomain.CurrentDomain.BaseDirectory + @"\logo.png";
            if (System.IO.File.Exists(imgfn))
            {
                imgLogo.Source = new BitmapImage(new Uri(imgfn));
            }
        }
        /// <summary>
        /// Runs every 500 ms on the UI thread and sends the current state as one frame: 0x02, 0x90,
        /// a 16-bit length, four key bytes, the masked data, a checksum byte and 0x03.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (serialPort == null || serialPort.IsOpen == false)
                return;

            List<byte> pkt = new List<byte>();
            byte sum = 0;

            byte[] data = baseball.Packet;

            pkt.Add(0x02);
            pkt.Add(0x90);

            // A new Guid gives four fresh key bytes per frame; only xor[0] to xor[3] are used.
            byte[] xor = Guid.NewGuid().ToByteArray();
            for(int i = 0; i < data.Length; i++)
            {
                // Key bytes are applied out of order by position: index 0 uses xor[1], 1 uses
                // xor[3], 2 uses xor[0], 3 uses xor[2], repeating every four bytes. The masking is
                // written back into the array returned by Packet.
                switch(i%4)
                {
                    case 0: data[i] = (byte)(data[i]^xor[1]);break;
                    case 1: data[i] = (byte)(data[i]^xor[3]);break;
                    case 2: data[i] = (byte)(data[i]^xor[0]);break;
                    case 3: data[i] = (byte)(data[i]^xor[2]);break;
                    default: break;
                }
            }

            // The length counts the four key bytes plus the data, in machine byte order; with 10
            // data bytes it is 14 and the whole frame is 20 bytes.
            pkt.AddRange(BitConverter.GetBytes((short)(data.Length + 4)));
            pkt.Add(xor[0]);
            pkt.Add(xor[1]);
            pkt.Add(xor[2]);
            pkt.Add(xor[3]);
            pkt.AddRange(data);

            // The checksum is the byte sum of everything before it, from 0x02 through the last
            // data byte, wrapping modulo 256.
            foreach (var item in pkt)
            {
                sum += item;
            }

            pkt.Add(sum);
            pkt.Add(0x03);

            byte[] bytes = pkt.ToArray();

            try
            {
                serialPort.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                // Dropping the port stops all later ticks from sending until PortOpen runs again
                // after setup.
                serialPort = null;
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Reuses or creates the port object and closes it before changing settings, since a
        /// SerialPort cannot change its port name while open. With no port name configured, it
        /// returns leaving a closed port, so ticks send nothing.
        /// </summary>
        protected void PortOpen()
        {
            if (serialPort == null)
                serialPort = new SerialPort();

            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }

            if (string.IsNullOrEmpty(baseball.SerialPort))
                return;

            serialPort.BaudRate = baudRate;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.PortName = baseball.SerialPort;

            try
            {

                serialPort.Open();
            }
            catch (Exception ex)
            {
                // On failure the port stays closed and ticks skip sending; only a message is
                // shown.
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // The timer is stopped first so no tick can write to the port while it is being
            // closed.
            timer.Stop();
            if (serialPort != null && serialPort.IsOpen)
            {
                // Closing frame with command 0xA0 and no payload: 02 A0 00 00, checksum 0xA2, then
                // 03, six bytes in all.
                List<byte> pkt = new List<byte>();
                byte sum = 0;

                pkt.Add(0x02);
                pkt.Add(0xA0);
                pkt.AddRange(BitConverter.GetBytes((short)0));

                foreach (var item in pkt)
                {
                    sum += item;
                }

                pkt.Add(sum);
                pkt.Add(0x03);

                byte[] bytes = pkt.ToArray();

                serialPort.Write(bytes, 0, bytes.Length);
                serialPort.Close();
            }
            // Settings are saved even when no port was open.
            baseball?.SaveConfig();
            baseball?.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// The label's Tag must hold an integer, passed to the model as the score index. A
        /// left-button match adds, a right-button match subtracts, and left is tested first.
        /// </summary>
        private void NumClick(object sender, MouseButtonEventArgs e)
        {
            var temp = sender as Label;
            if (temp != null)
            {
                // Compares each button's current state with the state of the button that raised
                // the event, to tell which button caused it.
                if (e.LeftButton == e.ButtonState || e.RightButton == e.ButtonState)
                {
                    if (e.LeftButton == e.ButtonState)
                        baseball.Score_Plus(int.Parse(temp.Tag.ToString()));
                    else if (e.RightButton == e.ButtonState)
                        baseball.Score_Minus(int.Parse(temp.Tag.ToString()));
                }
            }
            baseball.update_scoreColor();
        }
        /// <summary>
        /// A toggle button changes the current ball count; a numeric-tagged label changes that
        /// indexed ball value instead.
        /// </summary>
        private void BallClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ToggleButton)
            {
                if (e.LeftButton == e.ButtonState)
                    baseball.Ball_Count_Plus();
                else if (e.RightButton == e.ButtonState)
                    baseball.Ball_Count_Minus();

                // Marking the event handled stops it from routing further, so the toggle button's
                // own click handling does not run.
                e.Handled = true;
            }
            else
            {
                var temp = sender as Label;
                if (temp != null)
                {
                    if (e.LeftButton == e.ButtonState)
                        baseball.Ball_Plus(int.Parse(temp.Tag.ToString()));
                    else if (e.RightButton == e.ButtonState)
                        baseball.Ball_Minus(int.Parse(temp.Tag.ToString()));

                    e.Handled = true;
                }
            }
            baseball.update_playerColor();
        }
        /// <summary>
        /// Only toggle buttons act here; strikes can change both player and score state, so both
        /// colors are refreshed.
        /// </summary>
        private void StrikeClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ToggleButton)
            {
                if (e.LeftButton == e.ButtonState)
                    baseball.Strike_Plus();
                else if (e.RightButton == e.ButtonState)
                    baseball.Strike_Minus();
                e.Handled = true;
                baseball.update_playerColor();
                baseball.update_scoreColor();
            }
        }
        /// <summary>
        /// Outs are handled like strikes, with both color sets refreshed.
        /// </summary>
        private void OutClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ToggleButton)
            {
                if (e.LeftButton == e.ButtonState)
                    baseball.Out_Plus();
                else if (e.RightButton == e.ButtonState)
                    baseball.Out_Minus();

                baseball.update_playerColor();
                baseball.update_scoreColor();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A toggle button records a hit whichever mouse button was used; a tagged label adjusts
        /// that indexed hit count up or down.
        /// </summary>
        private void HitClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ToggleButton)
            {
                baseball.Hit();
                e.Handled = true;
            }
            else
            {
                var temp = sender as Label;
                if (temp != null)
                {
                    if (e.LeftButton == e.ButtonState)
                        baseball.Hit_Plus(int.Parse(temp.Tag.ToString()));
                    else if (e.RightButton == e.ButtonState)
                        baseball.Hit_Minus(int.Parse(temp.Tag.ToString()));

                    e.Handled = true;
                }
            }

            baseball.update_playerColor();
        }

        /// <summary>
        /// Same routing as HitClick, but no colors are refreshed afterwards.
        /// </summary>
        private void ErrorClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ToggleButton)
            {
                baseball.Error();
                e.Handled = true;
            }
            else
            {
                var temp = sender as Label;
                if (temp != null)
                {
                    if (e.LeftButton == e.ButtonState)
                        baseball.Error_Plus(int.Parse(temp.Tag.ToString()));
                    else if (e.RightButton == e.ButtonState)
                        baseball.Error_Minus(int.Parse(temp.Tag.ToString()));

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Sets the LED to the opposite of the check state read here; IsChecked must not be null or
        /// .Value throws.
        /// </summary>
        private void FCClick(object sender, MouseButtonEventArgs e)
        {
            if (FC.IsChecked.Value)
                baseball.FC_LED = false;
            else
                baseball.FC_LED = true;
        }

        private void PlayerOut(object sender, RoutedEventArgs e)
        {
            baseball.Player_Out();
            baseball.update_playerColor();
            baseball.update_scoreColor();
        }
        
        /// <summary>
        /// The confirmation defaults to No, so Enter does not reset the game.
        /// </summary>
        private void ResetClick(object sender, MouseButtonEventArgs e)
        {


            if (MessageBox.Show(this, "진행 중인 경기를 초기화할까요?", "경고", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // The checkbox and LED are cleared by hand, then the model is reset.
                FC.IsChecked = false;
                baseball.FC_LED = false;
                baseball.Reset();
                baseball.update_scoreColor();
            }
            
        }

        /// <summary>
        /// Copies the current settings into the config dialog and, only on OK, copies them back,
        /// reopens the port and resets the game. Cancel changes nothing.
        /// </summary>
        private void SetupClick(object sender, MouseButtonEventArgs e)
        {
            var dlg = new WndConfig();
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Port = baseball.SerialPort;
            dlg.Baud = baseball.BaudIdx;
            dlg.HomeTeamName = baseball.HOME_NAME;
            
            // The dialog's player arrays must be at least as long as the model's, or Array.Copy
            // throws; the copy back below needs the reverse.
            Array.Copy(baseball.HOME_PLAYER_NAME, dlg.HomePlayer, baseball.HOME_PLAYER_NAME.Length);

            dlg.HomePitcher = baseball.HOME_PITCHER_NAME;
            
            dlg.AwayTeamName = baseball.AWAY_NAME;
            Array.Copy(baseball.AWAY_PLAYER_NAME, dlg.AwayPlayer, baseball.AWAY_PLAYER_NAME.Length);
            dlg.AwayPitcher = baseball.AWAY_PITCHER_NAME;
            dlg.awayTeamC = baseball.awayTeamC;
            dlg.awayTotalScoreCountC = baseball.awayTotalScoreCountC;
            dlg.awayHCountC = baseball.awayHCountC;
            dlg.awayECountC = baseball.awayECountC;
            dlg.awayBCountC = baseball.awayBCountC;

            dlg.homeTeamC = baseball.homeTeamC;
            dlg.homeTotalScoreCountC = baseball.homeTotalScoreCountC;
            dlg.homeHCountC = baseball.homeHCountC;
            dlg.homeECountC = baseball.homeECountC;
            dlg.homeBCountC = baseball.homeBCountC;

            dlg.ScoreC = baseball.ScoreC;
            dlg.BC = baseball.BC;
            dlg.SC = baseball.SC;
            dlg.OC = baseball.OC;
            dlg.HC = baseball.HC;
            dlg.EC = baseball.EC;
            dlg.FCC = baseball.FCC;
            dlg.nowPlayerC = baseball.nowPlayerC;
            dlg.playerC = baseball.playerC;
            dlg.pitcherC = baseball.pitcherC;
            dlg.attackC = baseball.attackC;
            dlg.nowinningC = baseball.nowinningC;
            var res = dlg.ShowDialog();
            if (res == true)
            {
                // The turn is reset before any new settings are applied.
                baseball.ResetTurn();

                baseball.SerialPort = dlg.Port;
                // The baud rate comes straight from the dialog here rather than from the index
                // table used in the constructor.
                baudRate = dlg.BaudRate;
                baseball.BaudIdx = dlg.BaudIdx;
                // The port is reopened with the new name and baud rate before the team data is
                // copied back.
                PortOpen();
                baseball.HOME_NAME = dlg.HomeTeamName;
                Array.Copy(dlg.HomePlayer, baseball.HOME_PLAYER_NAME, dlg.HomePlayer.Length);
                baseball.HOME_PITCHER_NAME = dlg.HomePitcher;
                baseball.AWAY_NAME = dlg.AwayTeamName;
                Array.Copy(dlg.AwayPlayer, baseball.AWAY_PLAYER_NAME, dlg.AwayPlayer.Length);
                baseball.AWAY_PITCHER_NAME = dlg.AwayPitcher;
                baseball.awayTeamC = dlg.awayTeamC;
                baseball.awayTotalScoreCountC = dlg.awayTotalScoreCountC;
                baseball.awayHCountC = dlg.awayHCountC;
                baseball.awayECountC = dlg.awayECountC;
                baseball.awayBCountC = dlg.awayBCountC;

                baseball.homeTeamC = dlg.homeTeamC;
                baseball.homeTotalScoreCountC = dlg.homeTotalScoreCountC;
                baseball.homeHCountC = dlg.homeHCountC;
                baseball.homeECountC = dlg.homeECountC;
                baseball.homeBCountC = dlg.homeBCountC;

                baseball.ScoreC = dlg.ScoreC;
                baseball.BC = dlg.BC;
                baseball.SC = dlg.SC;
                baseball.OC = dlg.OC;
                baseball.HC = dlg.HC;
                baseball.EC = dlg.EC;
                baseball.FCC = dlg.FCC;
                baseball.nowPlayerC = dlg.nowPlayerC;
                baseball.playerC = dlg.playerC;
                baseball.pitcherC = dlg.pitcherC;
                baseball.attackC = dlg.attackC;
                baseball.nowinningC = dlg.nowinningC;
                
                FC.IsChecked = false;
                baseball.FC_LED = false;
                // Accepting setup also resets the match and clears the FC indicator, as ResetClick
                // does.
                baseball.Reset();

                // After the reset, colors, info and score colors are refreshed so the bound view
                // shows the new settings.
                baseball.update_color();
                baseball.update_info();
                baseball.update_scoreColor();
            }
        }

        /// <summary>
        /// The control's Tag must be an integer, passed to RoundChange as the round to switch to.
        /// </summary>
        private void ActiveClick(object sender, RoutedEventArgs e)
        {
            var temp = sender as Control;
            if(temp != null)
            {
                baseball.RoundChange(int.Parse(temp.Tag.ToString()));
            }
            baseball.update_playerColor();
            baseball.update_scoreColor();
        }

        /// <summary>
        /// A home player is selected only while it is the home team's turn; otherwise the info is
        /// just refreshed.
        /// </summary>
        private void HomePlayerClick(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as Control;
            
            if(ctrl != null && baseball.HOME_TURN)
            {
                baseball.PlayerActive(int.Parse(ctrl.Tag.ToString()));
            }
            else
            {
                baseball.update_info();
            }
                
            baseball.update_playerColor();
        }
        /// <summary>
        /// The away counterpart of HomePlayerClick, gated on the away team's turn.
        /// </summary>
        private void AwayPlayerClick(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as Control;
            
            if(ctrl != null && baseball.AWAY_TURN)
            {
                baseball.PlayerActive(int.Parse(ctrl.Tag.ToString()));
            }
            else
            {
                baseball.update_info();
            }
                
            baseball.update_playerColor();
        }
    }
}
