// Stand-in for UnityEngine.Assertions (imported by the game with nothing used from it): the namespace with its exception type.
namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(message + (userMessage != null ? " " + userMessage : "")) { }
    }
}
