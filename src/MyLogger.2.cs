internal interface MyLogger
{
    void Write(string s);
    /// <summary>
    /// A call with only a string picks Write(string s), not this params overload.
    /// </summary>
    void Write(string format, params object[] args);
    void Close();
}
