// Sign-in stand-in for the Facebook SDK's result types.
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    /// <summary>
    /// The answer of one call: the JSON text, or an error, or a cancel.
    /// </summary>
    internal class Result : IGraphResult, ILoginResult, IAppRequestResult, IShareResult
    {
        internal Result(string rawResult)
        {
            RawResult = rawResult;
        }

        public string Error { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled { get; private set; }

        internal static Result Failed(string error)
        {
            return new Result("{\"error\":{\"message\":\"" + error.Replace("\"", "'") + "\"}}") { Error = error };
        }

        internal static Result Cancel()
        {
            return new Result("{\"cancelled\":true}") { Cancelled = true };
        }
    }
}
