// Stand-in for Unity's TextAsset (engine not on these machines): the text of a file under Resources.

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string text_;

        public TextAsset(string text)
        {
            text_ = text;
        }

        public string text { get { return text_; } }
    }
}
