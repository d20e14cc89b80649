// A plain stand-in for the Facebook SDK: nothing is reached. FeedShare keeps what was shared for the
// host to read; logging in answers through its callback.
namespace Facebook.Unity;

public delegate void FacebookDelegate<T>(T result) where T : IResult;

public interface IResult;

public interface ILoginResult : IResult;

public interface IShareResult : IResult
{
    string PostId { get; }
}

record Result(string PostId) : ILoginResult, IShareResult;

public static class FB
{
    public static bool IsLoggedIn;
    public static (Uri link, string name, string caption, string description, Uri picture) Shared;
    static int posts;

    public static void Init() { }

    public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
    {
        IsLoggedIn = true;
        callback(new Result(null));
    }

    public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
    {
        Shared = (link, linkName, linkCaption, linkDescription, picture);
        callback(new Result("post" + ++posts));
    }
}
