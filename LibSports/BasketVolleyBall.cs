/*
 * Holds the state of a basketball and volleyball scoreboard, raises PropertyChanged for each
 * displayed value so a WPF view can bind to it, and packs that state into fixed-layout byte
 * packets for a display. The constructor loads the port list, baud index, packet interval, team
 * names and per-field color and font indices from a JSON file, and SaveConfig writes the same keys
 * back to that path. ScorePlus and ScoreMinus take numeric codes that choose which counter to
 * change, and VolleyballSet closes a volleyball set by storing its points and awarding it. The
 * game clock lives in minit and second: either the DispatcherTimer wired by InitTimer or the
 * threading Timer created by TimeStart counts it down, and timeSetting renders it into TIME. A
 * separate 100 ms timer counts VIOLATION down from 24, and Packet(1) or Packet(2) reads the
 * private fields to build the basketball or volleyball layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;

namespace LibSports
{
    /// <summary>
    /// Property setters raise PropertyChanged with the property's own name; the plain
    /// auto-properties and public fields below do not notify, so a bound view only refreshes for
    /// the wrapped properties.
    /// </summary>
    public class BasketVolleyBall : INotifyPropertyChanged
    {
        /// <summary>
        /// 상태
        /// </summary>
        private string state = "모드 선택 안됨";
        /// <summary>
        /// The initial text stays displayed until a caller assigns a mode.
        /// </summary>
        public string STATE
        {
            get => state;
            set
            {
                state = value;
                OnPropertyChanged("STATE");
            }
        }

        /// <summary>
        /// Written into both packet layouts as a single byte, so the cast keeps only the low 8 bits
        /// of the value.
        /// </summary>
        public int attack { get; set; }
        public int BaudIdx { get; set; }
        /// <summary>
        /// Plain auto-properties with no change notification; Packet writes each as one byte and
        /// VolleyballSet zeroes them at the end of a set.
        /// </summary>
        public int home_Jtime { get; set; }
        public int away_Jtime { get; set; }

        /// <summary>
        /// Minutes the clock is reloaded to by Reset and after a countdown reaches zero.
        /// </summary>
        public int maxMinit { get; set; }
        /// <summary>
        /// Remaining clock time, decremented by ObserverCheck or Timer_Tick1 and rendered into TIME
        /// by timeSetting.
        /// </summary>
        public int minit { get; set; }
        public int second { get; set; }
        /// <summary>
        /// Scratch holder for the minutes:seconds text built in timeSetting before it is copied to
        /// TIME.
        /// </summary>
        private string timeV { get; set; }

        /// <summary>
        /// 홈 팀 이름
        /// </summary>
        private string home_name;
        public string HOME_NAME
        {
            get => home_name;
            set
            {
                home_name = value;
                OnPropertyChanged("HOME_NAME");
            }
        }

        /// <summary>
        /// 어웨이 팀 이름
        /// </summary>
        private string away_name;
        public string AWAY_NAME
        {
            get => away_name;
            set
            {
                away_name = value;
                OnPropertyChanged("AWAY_NAME");
            }
        }

        /// <summary>
        /// 홈 스코어
        /// </summary>
        private int home_score = 0;
        public int HOME_SCORE
        {
            get => home_score;
            set
            {
                home_score = value;
                OnPropertyChanged("HOME_SCORE");
            }
        }

        /// <summary>
        /// 어웨이 스코어
        /// </summary>
        private int away_score = 0;
        public int AWAY_SCORE
        {
            get => away_score;
            set
            {
                away_score = value;
                OnPropertyChanged("AWAY_SCORE");
            }
        }

        /// <summary>
        /// 라운드
        /// </summary>
        private int round = 1;
        /// <summary>
        /// Any assignment from 1 to 4 clears both team foul counts, including assigning the same
        /// value again, so ScorePlus code 3 and VolleyballSet clear fouls when they move to round
        /// 2, 3 or 4; values of 5 or more, or below 1, keep them.
        /// </summary>
        public int ROUND
        {
            get => round;
            set
            {
                if (value >= 1 && value <= 4)
                {
                    HOME_FOUL = 0;
                    AWAY_FOUL = 0;
                }

                round = value;
                OnPropertyChanged("ROUND");
            }
        }

        /// <summary>
        /// 홈 팀 반칙
        /// </summary>
        private int home_foul = 0;
        public int HOME_FOUL
        {
            get => home_foul;
            set
            {
                // Math.Max clamps at zero, so ScoreMinus code 6 on a count of 0 leaves it at 0
                // instead of -1.
                home_foul = Math.Max(value, 0);
                OnPropertyChanged("HOME_FOUL");
            }
        }

        /// <summary>
        /// 어웨이 팀 반칙
        /// </summary>
        private int away_foul = 0;
        public int AWAY_FOUL
        {
            get => away_foul;
            set
            {
                away_foul = Math.Max(value, 0);
                OnPropertyChanged("AWAY_FOUL");
            }
        }

        /// <summary>
        /// 선수 반칙
        /// </summary>
        private int playerfoul = 0;
        /// <summary>
        /// Integer exposed as text: zero reads as an empty string so an unset player field shows
        /// blank, e.g. 0 reads "" and 5 reads "5". The setter uses int.Parse, so empty or
        /// non-numeric text throws FormatException; Reset clears it by passing "0".
        /// </summary>
        public string PLAYERFOUL
        {
            get => playerfoul == 0 ? string.Empty : string.Format("{0}", playerfoul);
            set
            {
                playerfoul = int.Parse(value);
                OnPropertyChanged("PLAYERFOUL");
            }
        }

        /// <summary>
        /// 선수 반칙 NUMBER
        /// </summary>
        private int playerfoul_num = 0;
        /// <summary>
        /// Same text wrapper as PLAYERFOUL: 0 reads as "" and the setter parses with int.Parse,
        /// throwing on non-numeric text.
        /// </summary>
        public string PLAYERFOUL_NUM
        {
            get => playerfoul_num == 0 ? string.Empty : string.Format("{0}", playerfoul_num);
            set
            {
                playerfoul_num = int.Parse(value);
                OnPropertyChanged("PLAYERFOUL_NUM");
            }
        }

        /// <summary>
        /// 제한시간
        /// </summary>
        private int violation = 24;
        /// <summary>
        /// Countdown value that Timer_Violation decrements once per wall-clock second; it is put
        /// back to 24 on expiry, by ViolationStop and by Reset.
        /// </summary>
        public int VIOLATION
        {
            get => violation;
            set
            {
                violation = value;
                OnPropertyChanged("VIOLATION");
            }
        }

        /// <summary>
        /// timer drives the game clock on the UI thread, Nowtimer replaces TIME with the wall clock
        /// once a second, and ViolationTimer drives VIOLATION. Their Tick handlers are attached
        /// only in InitTimer, so it must run before any of them is started.
        /// </summary>
        public DispatcherTimer timer = new DispatcherTimer();
        public DispatcherTimer Nowtimer = new DispatcherTimer();
        public DispatcherTimer ViolationTimer = new DispatcherTimer();

        // 홈 라운드 1~5
        private int home_round1;
        /// <summary>
        /// Per-set points for volleyball, filled by VolleyballSet and adjustable through ScorePlus
        /// and ScoreMinus codes 11 to 15; Packet(2) writes each as one byte.
        /// </summary>
        public int HOME_ROUND1
        {
            get => home_round1;
            set
            {
                home_round1 = value;
                OnPropertyChanged("HOME_ROUND1");
            }
        }
        private int home_round2;
        public int HOME_ROUND2
        {
            get => home_round2;
            set
            {
                home_round2 = value;
                OnPropertyChanged("HOME_ROUND2");
            }
        }
        private int home_round3;
        public int HOME_ROUND3
        {
            get => home_round3;
            set
            {
                home_round3 = value;
                OnPropertyChanged("HOME_ROUND3");
            }
        }
        private int home_round4;
        public int HOME_ROUND4
        {
            get => home_round4;
            set
            {
                home_round4 = value;
                OnPropertyChanged("HOME_ROUND4");
            }
        }
        private int home_round5;
        public int HOME_ROUND5
        {
            get => home_round5;
            set
            {
                home_round5 = value;
                OnPropertyChanged("HOME_ROUND5");
            }
        }

        // 어웨이 라운드 1~5
        private int away_round1;
        /// <summary>
        /// Away per-set points, mirroring the home fields, adjusted through codes 16 to 20.
        /// </summary>
        public int AWAY_ROUND1
        {
            get => away_round1;
            set
            {
                away_round1 = value;
                OnPropertyChanged("AWAY_ROUND1");
            }
        }
        private int away_round2;
        public int AWAY_ROUND2
        {
            get => away_round2;
            set
            {
                away_round2 = value;
                OnPropertyChanged("AWAY_ROUND2");
            }
        }
        private int away_round3;
        public int AWAY_ROUND3
        {
            get => away_round3;
            set
            {
                away_round3 = value;
                OnPropertyChanged("AWAY_ROUND3");
            }
        }
        private int away_round4;
        public int AWAY_ROUND4
        {
            get => away_round4;
            set
            {
                away_round4 = value;
                OnPropertyChanged("AWAY_ROUND4");
            }
        }
        private int away_round5;
        public int AWAY_ROUND5
        {
            get => away_round5;
            set
            {
                away_round5 = value;
                OnPropertyChanged("AWAY_ROUND5");
            }
        }        
        /// <summary>
        /// Sets won by each side; VolleyballSet and ScorePlus codes 31 and 32 only add while the
        /// count is below 5, so these top out at 5.
        /// </summary>
        private int home_setScore;
        public int HOME_SETSCORE
        {
            get => home_setScore;
            set
            {
                home_setScore = value;
                OnPropertyChanged("HOME_SETSCORE");
            }
        }
        private int away_setScore;
        public int AWAY_SETSCORE
        {
            get => away_setScore;
            set
            {
                away_setScore = value;
                OnPropertyChanged("AWAY_SETSCORE");
            }
        }

        // 홈 반칙 1~5
        private int homefoul1;
        /// <summary>
        /// Reset clears these counters; neither packet layout includes them.
        /// </summary>
        public int HOMEFOUL1
        {
            get => homefoul1;
            set
            {
                homefoul1 = value;
                OnPropertyChanged("HOMEFOUL1");
            }
        }
        private int homefoul2;
        public int HOMEFOUL2
        {
            get => homefoul2;
            set
            {
                homefoul2 = value;
                OnPropertyChanged("HOMEFOUL2");
            }
        }
        private int homefoul3;
        public int HOMEFOUL3
        {
            get => homefoul3;
            set
            {
                homefoul3 = value;
                OnPropertyChanged("HOMEFOUL3");
            }
        }
        private int homefoul4;
        public int HOMEFOUL4
        {
            get => homefoul4;
            set
            {
                homefoul4 = value;
                OnPropertyChanged("HOMEFOUL4");
            }
        }
        private int homefoul5;
        public int HOMEFOUL5
        {
            get => homefoul5;
            set
            {
                homefoul5 = value;
                OnPropertyChanged("HOMEFOUL5");
            }
        }

        // 어웨이 반칙 1~5
        private int awayfoul1;
        public int AWAYFOUL1
        {
            get => awayfoul1;
            set
            {
                awayfoul1 = value;
                OnPropertyChanged("AWAYFOUL1");
            }
        }
        private int awayfoul2;
        public int AWAYFOUL2
        {
            get => awayfoul2;
            set
            {
                awayfoul2 = value;
                OnPropertyChanged("AWAYFOUL2");
            }
        }
        private int awayfoul3;
        public int AWAYFOUL3
        {
            get => awayfoul3;
            set
            {
                awayfoul3 = value;
                OnPropertyChanged("AWAYFOUL3");
            }
        }
        private int awayfoul4;
        public int AWAYFOUL4
        {
            get => awayfoul4;
            set
            {
                awayfoul4 = value;
                OnPropertyChanged("AWAYFOUL4");
            }
        }
        private int awayfoul5;
        public int AWAYFOUL5
        {
            get => awayfoul5;
            set
            {
                awayfoul5 = value;
                OnPropertyChanged("AWAYFOUL5");
            }
        }

        /// <summary>
        /// 시간
        /// </summary>
        private string time;
        /// <summary>
        /// Clock text: timeSetting writes the countdown here and Nowtimer_Tick writes the current
        /// HH:mm. Packet(1) sends this field, while Packet(2) formats the current time itself.
        /// </summary>
        public string TIME
        {
            get => time;
            set
            {
                time = value;
                OnPropertyChanged("TIME");
            }
        }

        /// <summary>
        /// Loaded from and saved to the config file; this class only stores it.
        /// </summary>
        public int PacketInterval { get; set; } = 30;
        /// <summary>
        /// Pieces of the comma-separated "Port" config value; SaveConfig joins them back with
        /// commas.
        /// </summary>
        public List<string> StringSP = new List<string>();

        /// <summary>
        /// Indices into ColorTable, which has seven entries, so valid values are 0 to 6; an index
        /// outside that range throws IndexOutOfRangeException when the matching *_COLOR getter is
        /// read. Each index is also sent as one byte beside its field in Packet.
        /// </summary>
        public int homeNameIdx { get; set; } = 1;
        public int timeIdx { get; set; } = 1;
        public int awayNameIdx { get; set; } = 1;
        public int homeScoreIdx { get; set; } = 1;
        public int roundIdx { get; set; } = 1;
        public int awayScoreIdx { get; set; } = 1;
        public int homeJTimeIdx { get; set; } = 1;
        public int playerIdx { get; set; } = 1;
        public int FoulIdx { get; set; } = 1;
        public int awayJTimeIdx { get; set; } = 1;
        public int homeTFoulIdx { get; set; } = 1;
        public int violationIdx { get; set; } = 1;
        public int awayTFoulIdx { get; set; } = 1;

        /// <summary>
        /// Color indices used only by the volleyball-specific fields of Packet(2).
        /// </summary>
        public int VawayScoreIdx { get; set; } = 1;
        public int VhomeScoreIdx { get; set; } = 1;
        public int VhomeSetScoreIdx { get; set; } = 1;
        public int VawaySetScoreIdx { get; set; } = 1;


        /// <summary>
        /// Font values with a default of 2, sent unchanged as one byte after the matching color
        /// index in the packet.
        /// </summary>
        public int fontHomeName { get; set; } = 2;
        public int fontTime { get; set; } = 2;
        public int fontAwayName { get; set; } = 2;
        public int fontHomeScore { get; set; } = 2;
        public int fontRound { get; set; } = 2;
        public int fontAwayScore { get; set; } = 2;
        public int fontPlayer { get; set; } = 2;
        public int fontFoul { get; set; } = 2;
        public int fontHomeTFoul { get; set; } = 2;
        public int fontViolation{ get; set; } = 2;
        public int fontAwayTFoul { get; set; } = 2;

        public int fontVHomeScore { get; set; } = 2;
        public int fontVAwayScore { get; set; } = 2;
        public int fontVHomeSetScore { get; set; } = 2;
        public int fontVAwaySetScore { get; set; } = 2;

        /// <summary>
        /// Position in this array is the meaning of every color index above, e.g. index 1 gives red
        /// and index 6 gives pink.
        /// </summary>
        private Brush[] ColorTable = new Brush[]
        {
            Brushes.White, Brushes.Red, Brushes.Yellow, Brushes.Green, Brushes.Cyan, Brushes.Blue, Brushes.Pink
        };

        /// <summary>
        /// Computed on every read, so assigning an index raises no notification by itself; callers
        /// must call ColorPropertyChanged afterwards for bound views to repaint.
        /// </summary>
        public Brush HOMETEAM_COLOR => ColorTable[homeNameIdx];
        public Brush TIME_COLOR => ColorTable[timeIdx];
        public Brush AWAYTEAM_COLOR => ColorTable[awayNameIdx];
        public Brush HOMESCORE_COLOR => ColorTable[homeScoreIdx];
        public Brush ROUND_COLOR => ColorTable[roundIdx];
        public Brush AWAYSCORE_COLOR => ColorTable[awayScoreIdx];
        public Brush HOMEJTIME_COLOR => ColorTable[homeJTimeIdx];
        public Brush PLAYER_COLOR => ColorTable[playerIdx];
        public Brush FOUL_COLOR => ColorTable[FoulIdx];
        public Brush AWAYJTIME_COLOR => ColorTable[awayJTimeIdx];
        public Brush HOMETFOUL_COLOR => ColorTable[homeTFoulIdx];
        public Brush VIOLATION_COLOR => ColorTable[violationIdx];
        public Brush AWAYTFOUL_COLOR => ColorTable[awayTFoulIdx];

        public Brush HOMEVSCORE_COLOR => ColorTable[VhomeScoreIdx];
        public Brush AWAYVSCORE_COLOR => ColorTable[VawayScoreIdx];

        public Brush HOMEVSETSCORE_COLOR => ColorTable[VhomeSetScoreIdx];
        public Brush AWAYVSETSCORE_COLOR => ColorTable[VawaySetScoreIdx];

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call means raising a change with no subscribers does nothing.
        /// </summary>
        private void OnPropertyChanged(string v)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(v));
        }
        /// <summary>
        /// Raises a change for all 17 computed color properties at once, because none of the index
        /// setters notify.
        /// </summary>
        public void ColorPropertyChanged()
        {
            OnPropertyChanged("HOMETEAM_COLOR");
            OnPropertyChanged("TIME_COLOR");
            OnPropertyChanged("AWAYTEAM_COLOR");
            OnPropertyChanged("HOMESCORE_COLOR");
            OnPropertyChanged("ROUND_COLOR");
            OnPropertyChanged("AWAYSCORE_COLOR");
            OnPropertyChanged("HOMEJTIME_COLOR");
            OnPropertyChanged("PLAYER_COLOR");
            OnPropertyChanged("FOUL_COLOR");
            OnPropertyChanged("AWAYJTIME_COLOR");
            OnPropertyChanged("HOMETFOUL_COLOR");
            OnPropertyChanged("VIOLATION_COLOR");
            OnPropertyChanged("AWAYTFOUL_COLOR");
            OnPropertyChanged("HOMEVSCORE_COLOR");
            OnPropertyChanged("AWAYVSCORE_COLOR");
            OnPropertyChanged("HOMEVSETSCORE_COLOR");
            OnPropertyChanged("AWAYVSETSCORE_COLOR");
        }

        /// <summary>
        /// OnViolationTimeEnd fires when VIOLATION reaches 0 and OnTimeEnd when the clock runs out;
        /// they run on the thread of the timer that detected it, a thread-pool thread for
        /// ObserverCheck and the dispatcher thread for the DispatcherTimer handlers.
        /// </summary>
        public EventHandler OnViolationTimeEnd = null;
        public EventHandler OnTimeEnd = null;

        /// <summary>
        /// Set to true by timeSetting when the sub-minute display has counted down to zero;
        /// ObserverCheck and Timer_Tick1 read it to end the period. This class only ever sets it to
        /// true, so it has to be cleared before another countdown can run to its end.
        /// </summary>
        public bool Btimestop = false;

        /// <summary>
        /// Millis is the tenths digit shown in the final minute; comSecond remembers the second
        /// seen on the previous call so a change of second can reload Millis to 9.
        /// </summary>
        private int Millis = 0;
        private int comSecond = 0;

        /// <summary>
        /// Threading timer created by TimeStart; its callback runs on thread-pool threads, so
        /// property changes raised from ObserverCheck arrive off the UI thread.
        /// </summary>
        public TimerCallback tc;
        public Timer tm;

        /// <summary>
        /// configFile is stored first so SaveConfig writes back to the same path even when the file
        /// does not exist yet. Without a file, names, BaudIdx 5 and interval 30 are set and
        /// everything else keeps its initializer.
        /// </summary>
        public BasketVolleyBall(string config)
        {
            configFile = config;

            if (!File.Exists(config))
            {
                HOME_NAME = "홈팀@";
                AWAY_NAME = "원정팀@";
                BaudIdx = 5;
                PacketInterval = 30;
            }
            else
            {
                // Each key is optional and missing keys keep their defaults. A parse or cast
                // failure shows a message box and abandons the rest of the keys, keeping those
                // already read.
                try
                {
                    var Json = JObject.Parse(File.ReadAllText(configFile));
                    if (Json.ContainsKey("Port"))
                    {
                        // Each comma-separated piece is added unchanged, e.g. "COM3,COM4" gives
                        // two entries.
                        foreach (var val in ((string)Json["Port"]).Split(','))
                            StringSP.Add(val);
                    }
                    // 기본 설정
                    if (Json.ContainsKey("BaudIdx")) BaudIdx = (int)Json["BaudIdx"];                    
                    if (Json.ContainsKey("PacketInterval")) PacketInterval = (int)Json["PacketInterval"];
                    if (Json.ContainsKey("HomeName")) HOME_NAME = (string)Json["HomeName"];
                    if (Json.ContainsKey("AwayName")) AWAY_NAME = (string)Json["AwayName"];
                    if (Json.ContainsKey("homeNameIdx")) homeNameIdx = (int)Json["homeNameIdx"];
                    if (Json.ContainsKey("timeIdx")) timeIdx = (int)Json["timeIdx"];
                    if (Json.ContainsKey("awayNameIdx")) awayNameIdx = (int)Json["awayNameIdx"];
                    // The key is spelled "homeScorIdx" here and in SaveConfig; both spellings must
                    // change together or the saved value is ignored on load.
                    if (Json.ContainsKey("homeScorIdx")) homeScoreIdx = (int)Json["homeScorIdx"];
                    if (Json.ContainsKey("roundIdx")) roundIdx = (int)Json["roundIdx"];
                    if (Json.ContainsKey("awayScoreIdx")) awayScoreIdx = (int)Json["awayScoreIdx"];
                    if (Json.ContainsKey("homeJTimeIdx")) homeJTimeIdx = (int)Json["homeJTimeIdx"];
                    if (Json.ContainsKey("playerIdx")) playerIdx = (int)Json["playerIdx"];
                    if (Json.ContainsKey("FoulIdx")) FoulIdx = (int)Json["FoulIdx"];
                    if (Json.ContainsKey("awayJTimeIdx")) awayJTimeIdx = (int)Json["awayJTimeIdx"];
                    if (Json.ContainsKey("homeTFoulIdx")) homeTFoulIdx = (int)Json["homeTFoulIdx"];
                    if (Json.ContainsKey("violationIdx")) violationIdx = (int)Json["violationIdx"];
                    if (Json.ContainsKey("awayTFoulIdx")) awayTFoulIdx = (int)Json["awayTFoulIdx"];

                    if (Json.ContainsKey("VawayScoreIdx")) VawayScoreIdx = (int)Json["VawayScoreIdx"];
                    if (Json.ContainsKey("VhomeScoreIdx")) VhomeScoreIdx = (int)Json["VhomeScoreIdx"];
                    if (Json.ContainsKey("VhomeSetScoreIdx")) VhomeSetScoreIdx = (int)Json["VhomeSetScoreIdx"];
                    if (Json.ContainsKey("VawaySetScoreIdx")) VawaySetScoreIdx = (int)Json["VawaySetScoreIdx"];

                    if (Json.ContainsKey("fontHomeName")) fontHomeName = (int)Json["fontHomeName"];
                    if (Json.ContainsKey("fontTime")) fontTime = (int)Json["fontTime"];
                    if (Json.ContainsKey("fontAwayName")) fontAwayName = (int)Json["fontAwayName"];
                    if (Json.ContainsKey("fontHomeScore")) fontHomeScore = (int)Json["fontHomeScore"];
                    if (Json.ContainsKey("fontRound")) fontRound = (int)Json["fontRound"];
                    if (Json.ContainsKey("fontAwayScore")) fontAwayScore = (int)Json["fontAwayScore"];
                    if (Json.ContainsKey("fontPlayer")) fontPlayer = (int)Json["fontPlayer"];
                    if (Json.ContainsKey("fontFoul")) fontFoul = (int)Json["fontFoul"];
                    if (Json.ContainsKey("fontHomeTFoul")) fontHomeTFoul = (int)Json["fontHomeTFoul"];
                    if (Json.ContainsKey("fontViolation")) fontViolation = (int)Json["fontViolation"];
                    if (Json.ContainsKey("fontAwayTFoul")) fontAwayTFoul = (int)Json["fontAwayTFoul"];

                    if (Json.ContainsKey("fontVHomeScore")) fontVHomeScore = (int)Json["fontVHomeScore"];
                    if (Json.ContainsKey("fontVAwayScore")) fontVAwayScore = (int)Json["fontVAwayScore"];
                    if (Json.ContainsKey("fontVHomeSetScore")) fontVHomeSetScore = (int)Json["fontVHomeSetScore"];
                    if (Json.ContainsKey("fontVAwaySetScore")) fontVAwaySetScore = (int)Json["fontVAwaySetScore"];
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "ERROR");
                }
            }
        }

        /// <summary>
        /// S picks the layout: 1 for basketball, 2 for volleyball, and any other value returns an
        /// empty array. Multi-byte numbers come from BitConverter, which uses the machine's byte
        /// order (little-endian on x86 Windows). The basketball layout is 68 bytes and the
        /// volleyball layout 76, and the first 56 bytes sit at the same offsets in both.
        /// </summary>
        public byte[] Packet(int S)
        {
            var packet = new List<byte>();

            if (S == 1) // 농구
            {
                // Name (8 bytes), color, font: bytes 0 to 9 of the packet.
                packet.AddRange(GetEncodingStr(home_name, 8));
                packet.Add((byte)homeNameIdx);
                packet.Add((byte)fontHomeName);

                // The short cast keeps two bytes, e.g. a score of 300 is 0x012C and is written as
                // 2C 01 on a little-endian machine.
                packet.AddRange(BitConverter.GetBytes((short)home_score));
                packet.Add((byte)homeScoreIdx);
                packet.Add((byte)fontHomeScore);

                packet.Add((byte)home_Jtime);
                packet.Add((byte)homeJTimeIdx);

                // Team fouls take two bytes plus color and font, four bytes in all, the same width
                // the volleyball layout fills with zeros.
                packet.AddRange(BitConverter.GetBytes((short)home_foul));
                packet.Add((byte)homeTFoulIdx);
                packet.Add((byte)fontHomeTFoul);

                packet.AddRange(GetEncodingStr(away_name, 8));
                packet.Add((byte)awayNameIdx);
                packet.Add((byte)fontAwayName);

                packet.AddRange(BitConverter.GetBytes((short)away_score));
                packet.Add((byte)awayScoreIdx);
                packet.Add((byte)fontAwayScore);

                packet.Add((byte)away_Jtime);
                packet.Add((byte)awayJTimeIdx);

                packet.AddRange(BitConverter.GetBytes((short)away_foul));
                packet.Add((byte)awayTFoulIdx);
                packet.Add((byte)fontAwayTFoul);

                // Ten bytes hold up to five UTF-16 characters, e.g. "12:34" fills all ten and
                // "42.9" uses eight followed by two zero bytes.
                packet.AddRange(GetEncodingStr(time, 10));
                packet.Add((byte)timeIdx);
                packet.Add((byte)fontTime);

                packet.Add((byte)round);
                packet.Add((byte)roundIdx);
                packet.Add((byte)fontRound);

                // Single byte with no color or font, at offset 55 in both layouts.
                packet.Add((byte)attack);

                // Player foul value and number are sent from the int fields, so an empty display
                // still sends 0.
                packet.AddRange(BitConverter.GetBytes((short)playerfoul));
                packet.Add((byte)playerIdx);
                packet.Add((byte)fontPlayer);

                packet.AddRange(BitConverter.GetBytes((short)playerfoul_num));
                packet.Add((byte)FoulIdx);
                packet.Add((byte)fontFoul);

                packet.AddRange(BitConverter.GetBytes((short)violation));
                packet.Add((byte)violationIdx);
                packet.Add((byte)fontViolation);

            }
            else if (S == 2) // 배구
            {
                // Same first 20-byte home block as basketball, with the foul slot replaced by
                // zeros.
                packet.AddRange(GetEncodingStr(home_name, 8));
                packet.Add((byte)homeNameIdx);
                packet.Add((byte)fontHomeName);

                packet.AddRange(BitConverter.GetBytes((short)home_score));
                packet.Add((byte)homeScoreIdx);
                packet.Add((byte)fontHomeScore);

                packet.Add((byte)home_Jtime);
                packet.Add((byte)homeJTimeIdx);
                // The literal 0 is an int, so this adds four zero bytes, matching the basketball
                // foul count plus its color and font bytes and keeping later offsets equal.
                packet.AddRange(BitConverter.GetBytes(0));

                packet.AddRange(GetEncodingStr(away_name, 8));
                packet.Add((byte)awayNameIdx);
                packet.Add((byte)fontAwayName);

                packet.AddRange(BitConverter.GetBytes((short)away_score));
                packet.Add((byte)awayScoreIdx);
                packet.Add((byte)fontAwayScore);

                packet.Add((byte)away_Jtime);
                packet.Add((byte)awayJTimeIdx);
                packet.AddRange(BitConverter.GetBytes(0));

                // Sends the current wall time instead of TIME, so the volleyball clock field does
                // not depend on Nowtimer running.
                packet.AddRange(GetEncodingStr(DateTime.Now.ToString("HH:mm"), 10)); 
                packet.Add((byte)timeIdx);
                packet.Add((byte)fontTime);

                packet.Add((byte)round);
                packet.Add((byte)roundIdx);
                packet.Add((byte)fontRound);

                packet.Add((byte)attack);

                // Five per-set points, one byte each, followed by a single color and font for the
                // whole home row.
                packet.Add((byte)home_round1);
                packet.Add((byte)home_round2);
                packet.Add((byte)home_round3);
                packet.Add((byte)home_round4);
                packet.Add((byte)home_round5);
                packet.Add((byte)VhomeScoreIdx);
                packet.Add((byte)fontVHomeScore);

                packet.Add((byte)away_round1);
                packet.Add((byte)away_round2);
                packet.Add((byte)away_round3);
                packet.Add((byte)away_round4);
                packet.Add((byte)away_round5);
                packet.Add((byte)VawayScoreIdx);
                packet.Add((byte)fontVAwayScore);

                // Sets won as one byte each, with their own color and font, closing the 76-byte
                // packet.
                packet.Add((byte)home_setScore);
                packet.Add((byte)VhomeSetScoreIdx);
                packet.Add((byte)fontVHomeSetScore);

                packet.Add((byte)away_setScore);
                packet.Add((byte)VawaySetScoreIdx);
                packet.Add((byte)fontVAwaySetScore);
            }

            return packet.ToArray();
        }
        /// <summary>
        /// 인코딩
        /// </summary>
        /// <param name="str"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private byte[] GetEncodingStr(string str, int length)
        {
            // The result is always exactly length bytes and zero-padded. At most five characters
            // are encoded (UTF-16, two bytes each, so up to 10 bytes), then only as many bytes as
            // fit are copied: with length 8 a five-character name loses its fifth character, while
            // "홈팀@" gives six bytes plus two zeros.
            byte[] full = new byte[length];
            // An unassigned name or TIME therefore encodes as all zero bytes.
            if (str == null) str = string.Empty;

            // 5글자 까지만 표시
            var tem = Encoding.Unicode.GetBytes(str.Substring(0, Math.Min(str.Length, 5)));
            Array.Copy(tem, full, Math.Min(tem.Length, full.Length));
            return full;
        }

        public void VolleyballSet()
        {

            // Closes the current set: its points are stored in the per-set fields, the set is
            // awarded, and points are cleared. ROUND 6 exits with no change.
            if (ROUND == 6) return;
            if (ROUND == 1)
            {
                HOME_ROUND1 = HOME_SCORE;
                AWAY_ROUND1 = AWAY_SCORE;
            }
            else if (ROUND == 2)
            {
                HOME_ROUND2 = HOME_SCORE;
                AWAY_ROUND2 = AWAY_SCORE;
            }
            else if (ROUND == 3)
            {
                HOME_ROUND3 = HOME_SCORE;
                AWAY_ROUND3 = AWAY_SCORE;
            }
            else if (ROUND == 4)
            {
                HOME_ROUND4 = HOME_SCORE;
                AWAY_ROUND4 = AWAY_SCORE;
            }
            else if (ROUND == 5)
            {
                HOME_ROUND5 = HOME_SCORE;
                AWAY_ROUND5 = AWAY_SCORE;
            }

            // ROUND stops at 5, so calling this again during set 5 writes the then-current scores
            // over the set-5 fields. Going through the ROUND setter also clears team fouls when
            // moving to rounds 2 to 4.
            if (ROUND != 5) ROUND++;

            // A tie awards no set. Example: in round 2 at 25 to 23, HOME_ROUND2 becomes 25,
            // AWAY_ROUND2 23, ROUND 3, and HOME_SETSCORE goes up by one. The comparison must come
            // before the scores are zeroed below.
            if (HOME_SCORE > AWAY_SCORE && HOME_SETSCORE <= 4)
                HOME_SETSCORE++;
            else if (HOME_SCORE < AWAY_SCORE && AWAY_SETSCORE <= 4)
                AWAY_SETSCORE++;

            HOME_SCORE = 0;
            AWAY_SCORE = 0;

            // Assigned through auto-properties, so no change notification is raised for these.
            home_Jtime = 0;
            away_Jtime = 0;
        }

        public void Reset()
        {
            // The clock is reloaded before timeSetting so TIME shows the full period, e.g.
            // maxMinit 10 renders "10:00". With maxMinit 0 the tenths branch runs instead; from
            // the initial state it shows "0.0" and sets Btimestop.
            minit = maxMinit;
            second = 0;

            timeSetting();

            HOME_SCORE = 0;
            AWAY_SCORE = 0;
            // The ROUND setter clears fouls here as well; PLAYERFOUL "0" parses to 0 and so
            // displays blank.
            ROUND = 1;
            PLAYERFOUL = "0";
            PLAYERFOUL_NUM = "0";
            HOME_FOUL = 0;
            AWAY_FOUL = 0;
            VIOLATION = 24;
            HOME_ROUND1 = 0;
            HOME_ROUND2 = 0;
            HOME_ROUND3 = 0;
            HOME_ROUND4 = 0;
            HOME_ROUND5 = 0;
            AWAY_ROUND1 = 0;
            AWAY_ROUND2 = 0;
            AWAY_ROUND3 = 0;
            AWAY_ROUND4 = 0;
            AWAY_ROUND5 = 0;
            HOME_SETSCORE = 0;
            AWAY_SETSCORE = 0;
            HOMEFOUL1 = 0;
            HOMEFOUL2 = 0;
            HOMEFOUL3 = 0;
            HOMEFOUL4 = 0;
            HOMEFOUL5 = 0;
            AWAYFOUL1 = 0;
            AWAYFOUL2 = 0;
            AWAYFOUL3 = 0;
            AWAYFOUL4 = 0;
            AWAYFOUL5 = 0;
        }

        public void InitTimer()
        {
            // With 94 ms ticks there are about ten checks per wall-clock second, enough to notice
            // each change of second and to step the tenths digit in timeSetting. Each call adds
            // the handlers again, so calling twice makes every tick count twice.
            timer.Interval = TimeSpan.FromMilliseconds(94);
            timer.Tick += Timer_Tick1;

            ViolationTimer.Interval = TimeSpan.FromMilliseconds(100);
            ViolationTimer.Tick += Timer_Violation;

            Nowtimer.Interval = TimeSpan.FromSeconds(1);
            Nowtimer.Tick += Nowtimer_Tick;
        }

        private string configFile;

        public void SaveConfig()
        {
            // Writes every key the constructor reads and replaces the whole file. Errors from
            // File.WriteAllText are not caught here and reach the caller.
            JObject Json = new JObject();
            Json["Port"] = string.Join(",", StringSP);
            Json["BaudIdx"] = BaudIdx;
            Json["PacketInterval"] = PacketInterval;
            Json["HomeName"] = HOME_NAME;
            Json["AwayName"] = AWAY_NAME;
            Json["homeNameIdx"] = homeNameIdx;
            Json["timeIdx"] = timeIdx;
            Json["awayNameIdx"] = awayNameIdx;
            Json["homeScorIdx"] = homeScoreIdx;
            Json["roundIdx"] = roundIdx;
            Json["awayScoreIdx"] = awayScoreIdx;
            Json["homeJTimeIdx"] = homeJTimeIdx;
            Json["playerIdx"] = playerIdx;
            Json["FoulIdx"] = FoulIdx;
            Json["awayJTimeIdx"] = awayJTimeIdx;
            Json["homeTFoulIdx"] = homeTFoulIdx;
            Json["violationIdx"] = violationIdx;
            Json["awayTFoulIdx"] = awayTFoulIdx;

            Json["VawayScoreIdx"] = VawayScoreIdx;
            Json["VhomeScoreIdx"] = VhomeScoreIdx;
            Json["VhomeSetScoreIdx"] = VhomeSetScoreIdx;
            Json["VawaySetScoreIdx"] = VawaySetScoreIdx;

            Json["fontHomeName"] = fontHomeName;
            Json["fontTime"] = fontTime;
            Json["fontAwayName"] = fontAwayName;
            Json["fontHomeScore"] = fontHomeScore;
            Json["fontRound"] = fontRound;
            Json["fontAwayScore"] = fontAwayScore;
            Json["fontPlayer"] = fontPlayer;
            Json["fontFoul"] = fontFoul;
            Json["fontHomeTFoul"] = fontHomeTFoul;
            Json["fontViolation"] = fontViolation;
            Json["fontAwayTFoul"] = fontAwayTFoul;

            Json["fontVHomeScore"] = fontVHomeScore;
            Json["fontVAwayScore"] = fontVAwayScore;
            Json["fontVHomeSetScore"] = fontVHomeSetScore;
            Json["fontVAwaySetScore"] = fontVAwaySetScore;

            File.WriteAllText(configFile, Json.ToString());
        }

        /// <summary>
        /// 스톱워치시간
        /// </summary>
        public void timeSetting()
        {
            // Two display modes. With at least one minute left, minutes are padded with a leading
            // space and seconds with a zero, e.g. minit 5, second 7 gives " 5:07" and minit 12,
            // second 30 gives "12:30". In the last minute it shows seconds plus a tenths digit
            // instead.
            if (minit != 0)
            {
                if (minit.ToString().Length == 1) timeV = " " + minit.ToString(); else timeV = minit.ToString();
                if (second.ToString().Length == 1) timeV = timeV + ":0" + second.ToString(); else timeV = timeV + ":" + second.ToString();
                TIME = timeV;
            }
            else
            {
                // A new second reloads the tenths digit, so second 42 shows "42.9", then "42.8"
                // and so on, one step per call.
                if (comSecond != second)
                    Millis = 9;

                TIME = string.Format("{0}.{1}", second, Millis);

                // The digit drops once per call and is floored at 0, so if more than ten calls
                // land within one second the display holds at ".0" until the second changes.
                Millis--;

                if (Millis == -1)
                    Millis = 0;

                comSecond = second;
                // The flag is raised once second is 0 and Millis has counted down to 0 after being
                // displayed; the display has already been written for this call.
                if (second == 0 && Millis == 0)
                {
                    Btimestop = true;
                }
            }
        }

        public void TimeStart()
        {
            // startTime records the current second so the first decrement happens at the next
            // change of wall-clock second. The Sleep blocks the calling thread for 300 ms before
            // the timer is created.
            startTime = DateTime.Now;
            Thread.Sleep(300);
            tc = new TimerCallback(ObserverCheck);
            // Due time 0 makes the first callback run right away, then every 94 ms; tm is replaced
            // on each call.
            tm = new Timer(tc, null, 0, 94);
        }

        /// <summary>
        /// The clock moves by wall-clock seconds, not by tick count: a decrement happens only when
        /// the current second differs from startTime's, so jitter in the 94 ms ticks does not
        /// change the rate.
        /// </summary>
        private void ObserverCheck(object obj)
        {
            if(startTime.Second != DateTime.Now.Second)
            {
                startTime = DateTime.Now;
                // At 0:00 the call returns before rendering, so TIME and Btimestop are not updated
                // on the tick that crosses into a new second.
                if (minit == 0 && second == 0) return;
                second--;
            }
            // Borrowing from minutes: 3:00 becomes second -1 and then 2:59. Minutes are floored at
            // 0.
            if (second < 0)
            {
                second = 59;
                minit--;
                if (minit < 0) minit = 0;
            }
            timeSetting();

            if (Btimestop)
            {
                // The event fires before the clock is reloaded and stopped, so handlers here still
                // see minit 0; Timer_Tick1 does the opposite. timerStop then re-renders TIME with
                // the reloaded minutes.
                OnTimeEnd?.Invoke(this, new EventArgs());
                second = 0;
                minit = maxMinit;
                timerStop();
            }
        }
        /// <summary>
        /// Change(-1, -1) disables the threading timer without disposing it, so a later TimeStart
        /// creates a new one. tm must already exist; calling this before TimeStart throws
        /// NullReferenceException.
        /// </summary>
        public void timerStop()
        {
            timeSetting();
            ViolationTimer.Stop();
            tm.Change(-1, -1);
        }
        /// <summary>
        /// Dispatcher-thread version of ObserverCheck. It acts on a Btimestop set by an earlier
        /// tick's timeSetting, and it renders after the stop check, so after stopping TIME shows
        /// the reloaded maxMinit, e.g. "10:00".
        /// </summary>
        private void Timer_Tick1(object sender, EventArgs e)
        {
            if (startTime.Second != DateTime.Now.Second)
            {
                startTime = DateTime.Now;
                if (minit == 0 && second == 0) return;
                second--;
            }
            if (second < 0)
            {
                second = 59;
                minit--;
                if (minit < 0) minit = 0;
            }

            if (Btimestop)
            {
                second = 0;
                minit = maxMinit;
                timer.Stop();
                ViolationTimer.Stop();
                // The event fires after the reload and stop, so handlers see minit equal to
                // maxMinit and both DispatcherTimers stopped.
                OnTimeEnd?.Invoke(this, new EventArgs());
            }

            timeSetting();
        }

        public void nowTime()
        {
            // Each tick overwrites TIME with HH:mm, so running this together with either countdown
            // makes them overwrite each other's TIME.
            Nowtimer.Start();
        }
        public void nowTimeStop()
        {
            Nowtimer.Stop();
        }

        private void Nowtimer_Tick(object sender, EventArgs e)
        {
            TIME = DateTime.Now.ToString("HH:mm");
        }

        public void TimeStop()
        {
            // Stops only the DispatcherTimer clock and the violation countdown; the threading
            // timer from TimeStart keeps running until timerStop.
            timer.Stop();
            ViolationTimer.Stop();
        }
        /// <summary>
        /// Last wall-clock moment seen by the game clock and by the violation countdown, used only
        /// through their Second values.
        /// </summary>
        private DateTime startTime = new DateTime();
        private DateTime startTime2 = new DateTime();

        public void ViolationStart()
        {
            // The first decrement happens when the wall-clock second next changes, so the first
            // step can be shorter than a full second.
            startTime2 = DateTime.Now;
            ViolationTimer.Start();
        }
        public void ViolationStop()
        {
            // VIOLATION is put back to 24 only while the timer runs; after TimeStop a paused
            // value, e.g. 17, stays as it is.
            if (ViolationTimer.IsEnabled)
            {
                VIOLATION = 24;
                ViolationTimer.Stop();
            }
        }

        private void Timer_Violation(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            if (startTime2.Second != now.Second)
            {
                // startTime2 moves forward one second at a time instead of jumping to now. If
                // ticks stall for three seconds, the next three ticks each take one second off,
                // catching up at one step per 100 ms tick.
                startTime2 = startTime2.AddSeconds(1);
                VIOLATION--;
                // On expiry the value is reset and the timer stopped before the event fires, so
                // handlers see 24 and a stopped timer.
                if (VIOLATION == 0)
                {
                    VIOLATION = 24;
                    ViolationTimer.Stop();
                    OnViolationTimeEnd?.Invoke(this, new EventArgs());
                }
            }
        }

        public void ScorePlus(int v)
        {
            // Codes: 1 and 2 add a point for home and away (capped at 999), 3 advances the round
            // up to 5, 6 and 7 add team fouls (capped at 99), 11 to 20 add per-set points, 23 to
            // 26 add 2 or 3 points, 31 and 32 add sets, and 33 to 39 subtract points. Unlisted
            // codes do nothing.
            switch (v)
            {
                case 1:
                    if (HOME_SCORE >= 999) return;
                    HOME_SCORE++;
                    break;
                case 2:
                    if (AWAY_SCORE >= 999) return;
                    AWAY_SCORE++;
                    break;
                case 3:
                    // Goes through the ROUND setter, so moving into rounds 2 to 4 also clears both
                    // team fouls.
                    if (ROUND == 5) return;
                    ROUND++;
                    break;
                case 6:
                    if (HOME_FOUL >= 99) return;
                    HOME_FOUL++;
                    break;
                case 7:
                    if (AWAY_FOUL >= 99) return;
                    AWAY_FOUL++;
                    break;

                case 11:
                    if (HOME_ROUND1 >= 99) return;
                    HOME_ROUND1++;
                    break;
                case 12:
                    if (HOME_ROUND2 >= 99) return;
                    HOME_ROUND2++;
                    break;
                case 13:
                    if (HOME_ROUND3 >= 99) return;
                    HOME_ROUND3++;
                    break;
                case 14:
                    if (HOME_ROUND4 >= 99) return;
                    HOME_ROUND4++;
                    break;
                case 15:
                    if (HOME_ROUND5 >= 99) return;
                    HOME_ROUND5++;
                    break;

                case 16:
                    if (AWAY_ROUND1 >= 99) return;
                    AWAY_ROUND1++;
                    break;
                case 17:
                    if (AWAY_ROUND2 >= 99) return;
                    AWAY_ROUND2++;
                    break;
                case 18:
                    if (AWAY_ROUND3 >= 99) return;
                    AWAY_ROUND3++;
                    break;
                case 19:
                    if (AWAY_ROUND4 >= 99) return;
                    AWAY_ROUND4++;
                    break;
                case 20:
                    if (AWAY_ROUND5 >= 99) return;
                    AWAY_ROUND5++;
                    break;


                case 23:
                    // The cap keeps the score at or below 999: 998 with code 23 is left unchanged,
                    // 997 becomes 999.
                    if (HOME_SCORE >= 998) return;
                    HOME_SCORE += 2;
                    break;
                case 24:
                    if (AWAY_SCORE >= 998) return;
                    AWAY_SCORE += 2;
                    break;

                case 25:
                    // Same cap for three points: 997 is left unchanged, 996 becomes 999.
                    if (HOME_SCORE >= 997) return;
                    HOME_SCORE += 3;
                    break;
                case 26:
                    if (AWAY_SCORE >= 997) return;
                    AWAY_SCORE += 3;
                    break;

                case 31:
                    // Sets stop at 5, the same limit VolleyballSet uses.
                    if (HOME_SETSCORE >= 5) return;
                    HOME_SETSCORE++;
                    break;
                case 32:
                    if (AWAY_SETSCORE >= 5) return;
                    AWAY_SETSCORE++;
                    break;
                case 33:
                    // Subtractions are floored at zero, e.g. a score of 1 with code 34 becomes 0
                    // instead of -1; codes 37 to 39 do the same for the away score.
                    if (HOME_SCORE <= 0)
                        HOME_SCORE = 0;
                    else
                        HOME_SCORE -= 1;
                    break;
                case 34:

                    if (HOME_SCORE <= 1)
                        HOME_SCORE = 0;
                    else
                        HOME_SCORE -= 2;
                    break;
                case 35:
                    if (HOME_SCORE <= 2)
                        HOME_SCORE = 0;
                    else
                        HOME_SCORE -= 3;
                    break;
                case 37:
                    if (AWAY_SCORE <= 0)
                        AWAY_SCORE = 0;
                    else
                        AWAY_SCORE -= 1;
                    break;
                case 38:
                    if (AWAY_SCORE <= 1)
                        AWAY_SCORE = 0;
                    else
                        AWAY_SCORE -= 2;
                    break;
                case 39:
                    if (AWAY_SCORE <= 2)
                        AWAY_SCORE = 0;
                    else
                        AWAY_SCORE -= 3;
                    break;
            }
        }

        /// <summary>
        /// 스코어 두번 클릭시 -1
        /// </summary>
        /// <param name="v"></param>
        public void ScoreMinus(int v)
        {
            // Uses the same codes as ScorePlus for single steps but with no bounds of its own.
            // Only the team-foul setters clamp at zero; scores, round, per-set points and sets
            // take whatever the decrement gives, and Packet sends those through its short or byte
            // casts. The point codes 23 to 39 have no case here.
            switch (v)
            {
                case 1:
                    HOME_SCORE--;
                    break;
                case 2:
                    AWAY_SCORE--;
                    break;
                case 3:
                    // The ROUND setter clears team fouls when the new round is 1 to 4.
                    ROUND--;
                    break;
                case 6:
                    HOME_FOUL--;
                    break;
                case 7:
                    AWAY_FOUL--;
                    break;

                case 11:
                    HOME_ROUND1--;
                    break;
                case 12:
                    HOME_ROUND2--;
                    break;
                case 13:
                    HOME_ROUND3--;
                    break;
                case 14:
                    HOME_ROUND4--;
                    break;
                case 15:
                    HOME_ROUND5--;
                    break;

                case 16:
                    AWAY_ROUND1--;
                    break;
                case 17:
                    AWAY_ROUND2--;
                    break;
                case 18:
                    AWAY_ROUND3--;
                    break;
                case 19:
                    AWAY_ROUND4--;
                    break;
                case 20:
                    AWAY_ROUND5--;
                    break;

                case 31:
                    HOME_SETSCORE--;
                    break;
                case 32:
                    AWAY_SETSCORE--;
                    break;
            }
        }
    }
}
