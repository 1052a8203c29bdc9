namespace KoreanText
{
    /// <summary>
    /// Receives the whole composed text after each key.
    /// </summary>
    public delegate void HangulTextInputCompletedEventHandler(object sender, string input);
}
