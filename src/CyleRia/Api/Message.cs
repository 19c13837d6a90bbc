namespace CyleRia.Api
{
    /// <summary>
    /// A text from the server meant for the user, e.g. why a request failed.
    /// </summary>
    public class Message
    {
        public string message { get; set; }
    }
}
