/*
 * Turns the command-line argument array into three settings that the startup code reads: embedded
 * mode, a log directory and a log level. Parsing happens once, in the constructor, and ToString
 * gives a text block for the log.
 */
using System.Text;

namespace TimestampSupport
{
    partial class App
    {
        public class CliOptions
        {
            public bool IsEmbedded { get; set; } = false;
            public string LogDir { get; private set; } = string.Empty;
            public Logger.Level LogLevel { get; private set; } = Logger.Level.Info;

            public CliOptions(string[] args)
            {
                Parse(args);
            }

            #region Parse

            /// <summary>
            /// コマンドライン引数を解析する
            /// </summary>
            /// <param name="args"></param>
            private void Parse(string[] args)
            {
                // Matching ignores case because each argument is lowered first. Unrecognised
                // arguments are skipped, and a repeated option overrides the earlier one.
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i].ToLower())
                    {
                        case "-embedded":
                            IsEmbedded = true;
                            break;
                        case "-logdir":
                            // A trailing -logdir with no value after it is ignored and leaves
                            // LogDir empty. Otherwise the value is consumed and i moves past it.
                            if (i < args.Length - 1)
                            {
                                LogDir = args[i + 1];
                                i++;
                            }
                            break;
                        case "-debug":
                            LogLevel = Logger.Level.Debug;
                            break;
                    }
                }
            }

            #endregion

            public override string ToString()
            {
                var sb = new StringBuilder();
                sb.AppendLine("---CommandLine------");
                sb.AppendLine($"-embedded  : {IsEmbedded}");
                if (!string.IsNullOrEmpty(LogDir)) { sb.AppendLine($"-logdir    : " + LogDir); }
                sb.Append("--------------------");
                return sb.ToString();
            }
        }
    }
}
