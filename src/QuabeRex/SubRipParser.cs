/*
 * Parses SubRip subtitle text into Subtitle objects in file order. Parse finds each numbered block
 * with one regex and converts its start and end stamps through ParseTimeSpan; the block number is
 * matched but not stored.
 */
namespace QuabeRex
{
    using System;
    using System.Text.RegularExpressions;

    public static class SubRipParser
    {
        public static Subtitle[] Parse(string text)
        {
            //Check the argument.
            if (text == null)
                throw new ArgumentNullException();

            //Regex to split blocks.
            Regex regex = new Regex(@"(?<Order>\d+)\r?\n" +
                                    @"(?<StartTime>(\d\d:){2}\d\d,\d{3}) --> (?<EndTime>(\d\d:){2}\d\d,\d{3})\r?\n" +
                                    @"(?<Text>(.|[\r?\n])+?(?=\r?\n\r?\n|\r?$))");

            MatchCollection matchCollection = regex.Matches(text);
            // Malformed blocks are passed over by the regex rather than reported, so the array
            // holds only well-formed cues, and empty text gives an empty array.
            Subtitle[] ret = new Subtitle[matchCollection.Count];

            for (int i = 0; i < matchCollection.Count; i++)
            {
                Match match = matchCollection[i];
                ret[i] = new Subtitle();
                Subtitle model = ret[i];

                if (match.Success) {
                    model.StartTime = ParseTimeSpan(match.Groups["StartTime"].Value);
                    model.EndTime = ParseTimeSpan(match.Groups["EndTime"].Value);
                    model.Text = match.Groups["Text"].Value;
                }
            }

            return ret;
        }

        private static TimeSpan ParseTimeSpan(string text)
        {
            // Both handlers log the offending stamp and rethrow, so one bad stamp makes the whole
            // Parse call fail.
            try {
                Regex regex = new Regex(@"(?<Hours>\d\d):(?<Minutes>\d\d):(?<Seconds>\d\d),(?<Milliseconds>\d{3})");
                Match match = regex.Match(text);

                // Days are fixed at 0; for example "01:02:03,450" becomes 1 hour, 2 minutes, 3
                // seconds and 450 milliseconds.
                TimeSpan ret = new TimeSpan(0,
                int.Parse(match.Groups["Hours"].Value), int.Parse(match.Groups["Minutes"].Value),
                int.Parse(match.Groups["Seconds"].Value), int.Parse(match.Groups["Milliseconds"].Value));

                return ret;
            }
            catch (FormatException e) {
                MTDebug.LogError(string.Format("SubRip Parse Error: \"{0}\" doesn't have valid format.\nDetails:\n{1}", text, e.Message));
                throw;
            }
            catch (OverflowException e) {
                MTDebug.LogError(string.Format("SubRip Parse Error: \"{0}\" doesn't have valid range.\nDetails:\n{1}", text, e.Message));
                throw;
            }
        }
    }
}
