namespace SeldaNex.Library
{
    /// <summary>
    /// Carries text between a page and the keyboard page: which field is being typed and the
    /// string handed over in either direction.
    /// </summary>
    public class InputManager
    {
        public enum CurrentInputBlock
        {
            None,
            SMS_Content,
            Search_Keyword,
            Mail_Subject,
            Mail_Content
        }

        private static InputManager instance = new InputManager();
        public static InputManager Instance
        {
            get { return instance; }
        }

        public CurrentInputBlock CurrentInputBlockType { get; set; }

        private string stringBuffer = string.Empty;
        public string StringBuffer
        {
            get { return stringBuffer; }
            set { stringBuffer = value; }
        }
    }
}
