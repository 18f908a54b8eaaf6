/*
 * Holds the state of a badminton scoreboard and raises PropertyChanged so a WPF view can bind to
 * it. The state covers team names, current points, per-set points, the set tally, the round, the
 * serving side and colour indices. The constructor loads serial settings and colour indices from a
 * JSON file, and SaveConfig writes the same keys back; scores are never persisted. Plus_Click,
 * Minus_Click and SET_Save change counters and then recompute the set tally through SET_TeamScore.
 * Packet and GetTimeData turn the current state into byte arrays for sending out, with colour
 * settings passed as the same integers that index the on-screen brush table.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace LibSports
{
    public class Badminton: INotifyPropertyChanged
    {
        /// <summary>
        /// Path given to the constructor, kept even when the file does not exist yet so that
        /// SaveConfig can create it there.
        /// </summary>
        string configFile;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check lets the setters run safely before any view has subscribed.
        /// </summary>
        private void OnPropertyChanged(string v)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(v));
        }

        /// <summary>
        /// These defaults stay in effect when the config file is missing or lacks the matching key.
        /// </summary>
        public string SerialPort { get; set; }
        public int PacketInterval { get; set; } = 500;
        public int BaudIdx { get; set; } = 5;
        public int TimeCount { get; set; } = 5;

        /// <summary>
        /// The backing fields are public, so writing them directly skips the change notification;
        /// the constructor does this for names loaded from the config.
        /// </summary>
        public string team1_name;
        public string TEAM1_NAME
        {
            get => team1_name;
            set
            {
                team1_name = value;
                OnPropertyChanged("TEAM1_NAME");
            }
        }

        public string team2_name;
        public string TEAM2_NAME
        {
            get => team2_name;
            set
            {
                team2_name = value;
                OnPropertyChanged("TEAM2_NAME");
            }
        }

        public int team1_setScore;
        public int TEAM1_SETSCORE
        {
            get => team1_setScore;
            set
            {
                team1_setScore = value;
                OnPropertyChanged("TEAM1_SETSCORE");
            }
        }
        public int team2_setScore;
        public int TEAM2_SETSCORE
        {
            get => team2_setScore;
            set
            {
                team2_setScore = value;
                OnPropertyChanged("TEAM2_SETSCORE");
            }
        }

        public int team1_score;
        public int TEAM1_SCORE
        {
            get => team1_score;
            set
            {
                team1_score = value;
                OnPropertyChanged("TEAM1_SCORE");
            }
        }
        public int team2_score;
        public int TEAM2_SCORE
        {
            get => team2_score;
            set
            {
                team2_score = value;
                OnPropertyChanged("TEAM2_SCORE");
            }
        }

        /// <summary>
        /// Starts at 1; SET_Save and the click handlers keep it between 1 and 3.
        /// </summary>
        public int round = 1;
        public int ROUND
        {
            get => round;
            set
            {
                round = value;
                OnPropertyChanged("ROUND");
            }
        }


        /// <summary>
        /// Derived from attack with no setter, so any code that changes attack must raise "ATTACK"
        /// itself, as Reset and the click handlers do; 0 shows ▶ and any other value shows ◀.
        /// </summary>
        public string ATTACK
        {
            get => attack == 0 ? "▶" : "◀";
        }
        public int attack;

        public int TEAM1_SET1
        {
            get => team1_set1;
            set
            {
                team1_set1 = value;
                OnPropertyChanged("TEAM1_SET1");
            }
        }

        public int TEAM1_SET2
        {
            get => team1_set2;
            set
            {
                team1_set2 = value;
                OnPropertyChanged("TEAM1_SET2");
            }
        }

        public int TEAM1_SET3
        {
            get => team1_set3;
            set
            {
                team1_set3 = value;
                OnPropertyChanged("TEAM1_SET3");
            }
        }

        public int TEAM2_SET1
        {
            get => team2_set1;
            set
            {
                team2_set1 = value;
                OnPropertyChanged("TEAM2_SET1");
            }
        }

        public int TEAM2_SET2
        {
            get => team2_set2;
            set
            {
                team2_set2 = value;
                OnPropertyChanged("TEAM2_SET2");
            }
        }

        public int TEAM2_SET3
        {
            get => team2_set3;
            set
            {
                team2_set3 = value;
                OnPropertyChanged("TEAM2_SET3");
            }
        }

        /// <summary>
        /// Final points per team for sets 1 to 3, written through the TEAMn_SETm properties above
        /// and compared pairwise by SET_TeamScore.
        /// </summary>
        public int team1_set1;
        public int team2_set1;
        public int team1_set2;
        public int team2_set2;
        public int team1_set3;
        public int team2_set3;

        /// <summary>
        /// Indices into ColorTable, defaulting to 1 (Red); a value outside 0..6 makes the matching
        /// brush getter throw IndexOutOfRangeException. day_color and time_color have no brush and
        /// are only sent by GetTimeData.
        /// </summary>
        public int team1_name_color { get; set; } = 1;
        public int team2_name_color { get; set; } = 1;
        public int setScore_color { get; set; } = 1;
        public int team1_score_color { get; set; } = 1;
        public int team2_score_color { get; set; } = 1;
        public int round_color { get; set; } = 1;
        public int attack_color { get; set; } = 1;
        public int team1_set_color { get; set; } = 1;
        public int team2_set_color { get; set; } = 1;
        public int day_color { get; set; } = 1;
        public int time_color { get; set; } = 1;

        /// <summary>
        /// Seven entries, so valid colour indices are 0 to 6.
        /// </summary>
        private Brush[] ColorTable = { Brushes.White, Brushes.Red, Brushes.Yellow, Brushes.Green, Brushes.Cyan, Brushes.Blue, Brushes.Pink };

        /// <summary>
        /// These getters have no backing field, so after changing an index field the caller must
        /// use SetColorChange for bindings to re-read them.
        /// </summary>
        public Brush TEAM1_NAME_COLOR => ColorTable[team1_name_color];
        public Brush TEAM2_NAME_COLOR => ColorTable[team2_name_color];
        public Brush SETSCORE_COLOR => ColorTable[setScore_color];
        public Brush TEAM1_SCORE_COLOR => ColorTable[team1_score_color];
        public Brush TEAM2_SCORE_COLOR => ColorTable[team2_score_color];
        public Brush ROUND_COLOR => ColorTable[round_color];
        public Brush ATTACK_COLOR => ColorTable[attack_color];
        public Brush TEAM1_SET_COLOR => ColorTable[team1_set_color];
        public Brush TEAM2_SET_COLOR => ColorTable[team2_set_color];

        /// <summary>
        /// If the file is missing, only default names are set, through the properties, and every
        /// other member keeps its initializer value.
        /// </summary>
        public Badminton(string config)
        {
            configFile = config;
            if (!File.Exists(config))
            {
                TEAM1_NAME = "팀1";
                TEAM2_NAME = "팀2";
                return;
            }

            try
            {
                // Each key is optional. A parse failure or a value of the wrong type jumps to the
                // catch block, and keys read before the failure stay applied. Names go straight
                // into the fields, so if the file exists without Team1Name the name stays null
                // rather than taking the default.
                var json = JObject.Parse(File.ReadAllText(configFile));

                if (json.ContainsKey("PacketInterval"))
                    PacketInterval = json["PacketInterval"].Value<int>();
                if (json.ContainsKey("SerialPort"))
                    SerialPort = json["SerialPort"].Value<string>();
                if (json.ContainsKey("BaudIdx"))
                    BaudIdx = json["BaudIdx"].Value<int>();
                if (json.ContainsKey("TimeCount"))
                    TimeCount = json["TimeCount"].Value<int>();

                if (json.ContainsKey("Team1Name"))
                    team1_name = json["Team1Name"].Value<string>();
                if (json.ContainsKey("Team2Name"))
                    team2_name = json["Team2Name"].Value<string>();
                if (json.ContainsKey("Team1NameColor"))
                    team1_name_color = json["Team1NameColor"].Value<int>();
                if (json.ContainsKey("Team2NameColor"))
                    team2_name_color = json["Team2NameColor"].Value<int>();
                if (json.ContainsKey("SetScoreColor"))
                    setScore_color = json["SetScoreColor"].Value<int>();
                if (json.ContainsKey("Team1ScoreColor"))
                    team1_score_color = json["Team1ScoreColor"].Value<int>();
                if (json.ContainsKey("Team2ScoreColor"))
                    team2_score_color = json["Team2ScoreColor"].Value<int>();
                if (json.ContainsKey("RoundColor"))
                    round_color = json["RoundColor"].Value<int>();
                if (json.ContainsKey("AttackColor"))
                    attack_color = json["AttackColor"].Value<int>();
                if (json.ContainsKey("Team1SetColor"))
                    team1_set_color = json["Team1SetColor"].Value<int>();
                if (json.ContainsKey("Team2SetColor"))
                    team2_set_color = json["Team2SetColor"].Value<int>();
                if (json.ContainsKey("DayColor"))
                    day_color = json["DayColor"].Value<int>();
                if (json.ContainsKey("TimeColor"))
                    time_color = json["TimeColor"].Value<int>();
            }
            catch(Exception e)
            {
                // The object is still constructed with whatever was loaded before the error.
                MessageBox.Show(e.Message, "ERR");
            }
        }

        /// <summary>
        /// Saves settings and colour indices only, overwriting the whole file; scores, sets and
        /// round are not kept. There is no try block, so write errors reach the caller, and a null
        /// SerialPort is written as JSON null.
        /// </summary>
        public void SaveConfig()
        {
            var json = new JObject();
            json["PacketInterval"] = PacketInterval;
            json["SerialPort"] = SerialPort;
            json["BaudIdx"] = BaudIdx;
            json["TimeCount"] = TimeCount;

            json["Team1Name"] = team1_name;
            json["Team2Name"] = team2_name;
            json["Team1NameColor"] = team1_name_color;
            json["Team2NameColor"] = team2_name_color;
            json["SetScoreColor"] = setScore_color;
            json["Team1ScoreColor"] = team1_score_color;
            json["Team2ScoreColor"] = team2_score_color;
            json["RoundColor"] = round_color;
            json["AttackColor"] = attack_color;
            json["Team1SetColor"] = team1_set_color;
            json["Team2SetColor"] = team2_set_color;
            json["DayColor"] = day_color;
            json["TimeColor"] = time_color;

            File.WriteAllText(configFile, json.ToString());
        }

        /// <summary>
        /// Produces 68 bytes: two 20-byte team blocks (8 name bytes, three zero shorts, name
        /// colour, points, points colour), then the set tally and its colour (4), round and colour
        /// (4), attack and colour (4), and each team's three set scores plus colour (8 each).
        /// Shorts use BitConverter's machine byte order, which is little-endian on x86/x64. Unlike
        /// GetTimeData, no header or checksum is added here.
        /// </summary>
        public byte[] Packet()
        {
            var ret = new List<byte>();

            ret.AddRange(GetEncodingStr(TEAM1_NAME, 8));
            ret.AddRange(BitConverter.GetBytes((short)0));
            ret.AddRange(BitConverter.GetBytes((short)0));
            ret.AddRange(BitConverter.GetBytes((short)0));
            ret.AddRange(BitConverter.GetBytes((short)team1_name_color));
            ret.AddRange(BitConverter.GetBytes((short)TEAM1_SCORE));
            ret.AddRange(BitConverter.GetBytes((short)team1_score_color));

            ret.AddRange(GetEncodingStr(TEAM2_NAME, 8));
            ret.AddRange(BitConverter.GetBytes((short)0));
            ret.AddRange(BitConverter.GetBytes((short)0));
            ret.AddRange(BitConverter.GetBytes((short)0));
            ret.AddRange(BitConverter.GetBytes((short)team2_name_color));
            ret.AddRange(BitConverter.GetBytes((short)TEAM2_SCORE));
            ret.AddRange(BitConverter.GetBytes((short)team2_score_color));

            // The tally fits in one byte because SET_TeamScore yields 0 to 3.
            ret.Add((byte)TEAM1_SETSCORE);
            ret.Add((byte)TEAM2_SETSCORE);
            ret.AddRange(BitConverter.GetBytes((short)setScore_color));

            ret.AddRange(BitConverter.GetBytes((short)ROUND));
            ret.AddRange(BitConverter.GetBytes((short)round_color));

            // The raw 0 or 1 is sent, not the arrow character.
            ret.AddRange(BitConverter.GetBytes((short)attack));
            ret.AddRange(BitConverter.GetBytes((short)attack_color));

            ret.AddRange(BitConverter.GetBytes((short)TEAM1_SET1));
            ret.AddRange(BitConverter.GetBytes((short)TEAM1_SET2));
            ret.AddRange(BitConverter.GetBytes((short)TEAM1_SET3));
            ret.AddRange(BitConverter.GetBytes((short)team1_set_color));

            ret.AddRange(BitConverter.GetBytes((short)TEAM2_SET1));
            ret.AddRange(BitConverter.GetBytes((short)TEAM2_SET2));
            ret.AddRange(BitConverter.GetBytes((short)TEAM2_SET3));
            ret.AddRange(BitConverter.GetBytes((short)team2_set_color));

            return ret.ToArray();
        }

        /// <summary>
        /// Takes at most 5 characters and encodes them as UTF-16LE with 2 bytes each, which gives
        /// up to 10 bytes. Only the first `length` bytes are copied, so with length 8 just 4
        /// characters survive: "ABCDEF" becomes "ABCDE", then 10 bytes, then "ABCD". Shorter names
        /// are padded with zero bytes, and null is sent as 8 zero bytes.
        /// </summary>
        private byte[] GetEncodingStr(string str, int length)
        {
            byte[] ret = new byte[length];

            if (str == null)
                str = string.Empty;

            var tmp = Encoding.Unicode.GetBytes(str.Substring(0, Math.Min(str.Length, 5)));
            Array.Copy(tmp, ret, Math.Min(tmp.Length, ret.Length));

            return ret;
        }

        /// <summary>
        /// Copies the current points into the set slot for ROUND; a round outside 1..3 stores
        /// nothing. At round 3 ROUND does not advance, so calling this again overwrites set 3.
        /// Example: round 1 at 21-18 gives SET1 21/18, ROUND 2, points 0-0 and a tally of 1-0.
        /// </summary>
        public void SET_Save()
        {
            switch (ROUND)
            {
                case 1:
                    TEAM1_SET1 = TEAM1_SCORE;
                    TEAM2_SET1 = TEAM2_SCORE;
                    break;
                case 2:
                    TEAM1_SET2 = TEAM1_SCORE;
                    TEAM2_SET2 = TEAM2_SCORE;
                    break;
                case 3:
                    TEAM1_SET3 = TEAM1_SCORE;
                    TEAM2_SET3 = TEAM2_SCORE;
                    break;
            }

            if (ROUND < 3)
                ROUND++;

            TEAM1_SCORE = 0;
            TEAM2_SCORE = 0;

            SET_TeamScore();
        }

        /// <summary>
        /// Counts sets won by comparing each pair; ties, including unplayed 0-0 sets, count for
        /// neither team. Example: 21-18, 15-21, 0-0 gives 1-1.
        /// </summary>
        void SET_TeamScore()
        {
            int team1Score = 0;
            int team2Score = 0;

            if (TEAM1_SET1 > TEAM2_SET1)
                team1Score++;
            else if (TEAM1_SET1 < TEAM2_SET1)
                team2Score++;

            if (TEAM1_SET2 > TEAM2_SET2)
                team1Score++;
            else if (TEAM1_SET2 < TEAM2_SET2)
                team2Score++;

            if (TEAM1_SET3 > TEAM2_SET3)
                team1Score++;
            else if (TEAM1_SET3 < TEAM2_SET3)
                team2Score++;

            TEAM1_SETSCORE = team1Score;
            TEAM2_SETSCORE = team2Score;
        }

        /// <summary>
        /// Clears match state but leaves names, colours and settings alone. attack is written to
        /// the field, so ATTACK has to be raised by hand.
        /// </summary>
        public void Reset()
        {
            TEAM1_SCORE = 0;
            TEAM2_SCORE = 0;
            ROUND = 1;
            attack = 0; OnPropertyChanged("ATTACK");

            TEAM1_SET1 = 0;
            TEAM2_SET1 = 0;
            TEAM1_SET2 = 0;
            TEAM2_SET2 = 0;
            TEAM1_SET3 = 0;
            TEAM2_SET3 = 0;

            SET_TeamScore();
        }

        /// <summary>
        /// Tags 0 and 1 add a point for team 1 or 2 and give the serve to that team; 10 advances
        /// the round; 11 toggles the serve; 20 to 25 raise set scores, alternating team 1 and team
        /// 2 for sets 1, 2 and 3. Counters stop at 99. Unknown tags change nothing but still
        /// recompute the tally. The single ATTACK notification at the end covers every case.
        /// </summary>
        public void Plus_Click(int tag)
        {
            switch (tag)
            {
                case 0: if (TEAM1_SCORE < 99) { TEAM1_SCORE++; attack = 0; } break;
                case 1: if (TEAM2_SCORE < 99) { TEAM2_SCORE++; attack = 1; } break;
                case 10: if (ROUND < 3) ROUND++; break;
                case 11: if (attack == 0) attack = 1; else attack = 0; break;
                case 20: if (TEAM1_SET1 < 99) TEAM1_SET1++; break;
                case 21: if (TEAM2_SET1 < 99) TEAM2_SET1++; break;
                case 22: if (TEAM1_SET2 < 99) TEAM1_SET2++; break;
                case 23: if (TEAM2_SET2 < 99) TEAM2_SET2++; break;
                case 24: if (TEAM1_SET3 < 99) TEAM1_SET3++; break;
                case 25: if (TEAM2_SET3 < 99) TEAM2_SET3++; break;
            }

            SET_TeamScore();
            OnPropertyChanged("ATTACK");
        }

        /// <summary>
        /// Mirror of Plus_Click, with floors at 0 and round 1. Removing a point leaves the serve
        /// unchanged. Tag 11 toggles the serve as in Plus_Click and raises ATTACK itself, because
        /// this method has no notification at the end.
        /// </summary>
        public void Minus_Click(int tag)
        {
            switch (tag)
            {
                case 0: if (TEAM1_SCORE > 0) TEAM1_SCORE--; break;
                case 1: if (TEAM2_SCORE > 0) TEAM2_SCORE--; break;
                case 10: if (ROUND > 1) ROUND--; break;
                case 11: if (attack == 0) attack = 1; else attack = 0; OnPropertyChanged("ATTACK"); break;
                case 20: if (TEAM1_SET1 > 0) TEAM1_SET1--; break;
                case 21: if (TEAM2_SET1 > 0) TEAM2_SET1--; break;
                case 22: if (TEAM1_SET2 > 0) TEAM1_SET2--; break;
                case 23: if (TEAM2_SET2 > 0) TEAM2_SET2--; break;
                case 24: if (TEAM1_SET3 > 0) TEAM1_SET3--; break;
                case 25: if (TEAM2_SET3 > 0) TEAM2_SET3--; break;
            }

            SET_TeamScore();
        }

        /// <summary>
        /// Call this after changing colour index fields. Day and time colours are not included
        /// because they have no brush property.
        /// </summary>
        public void SetColorChange()
        {
            OnPropertyChanged("TEAM1_NAME_COLOR");
            OnPropertyChanged("TEAM2_NAME_COLOR");
            OnPropertyChanged("SETSCORE_COLOR");
            OnPropertyChanged("TEAM1_SCORE_COLOR");
            OnPropertyChanged("TEAM2_SCORE_COLOR");
            OnPropertyChanged("ROUND_COLOR");
            OnPropertyChanged("ATTACK_COLOR");
            OnPropertyChanged("TEAM1_SET_COLOR");
            OnPropertyChanged("TEAM2_SET_COLOR");
        }

        /// <summary>
        /// Builds a 16-byte frame: 0xAA, then 0x54, short 9, short 0, the year minus 2000, month,
        /// day, a zero byte, hour, minute, second, the day and time colours, and a checksum. Each
        /// date part is truncated to one byte.
        /// </summary>
        public byte[] GetTimeData()
        {
            DateTime now = DateTime.Now;
            var ret = new List<byte>();
            byte csum = 0;

            ret.Add(0x54);
            ret.AddRange(BitConverter.GetBytes((short)9));
            ret.AddRange(BitConverter.GetBytes((short)0));
            ret.Add((byte)(now.Year - 2000));
            ret.Add((byte)now.Month);
            ret.Add((byte)now.Day);
            ret.Add(0);
            ret.Add((byte)now.Hour);
            ret.Add((byte)now.Minute);
            ret.Add((byte)now.Second);
            ret.Add((byte)day_color);
            ret.Add((byte)time_color);
            // Byte addition wraps modulo 256, so a sum of 300 is stored as 44. The sum covers
            // every byte from 0x54 through time_color.
            foreach (var d in ret)
                csum += d;
            ret.Add(csum);
            // Inserted only after the checksum is appended, so 0xAA is left out of the sum.
            ret.Insert(0, 0xaa);

            return ret.ToArray();
        }
    }

}
