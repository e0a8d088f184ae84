namespace QuabeRex.Data
{
    /// <summary>
    /// One fun fact of the FunFacts config: its text (a language key) about a character, known
    /// once its task is finished.
    /// </summary>
    public class FunFactItem
    {
        public string funFactId;
        public string characterId;
        public string text;
        public string bundleTaskId;

        public FunFactItem(string funFactId_)
        {
            funFactId = funFactId_;
        }
    }
}
