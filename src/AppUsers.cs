/*
 * Logs in to Facebook asking for publish_actions and, in the callback, calls success or fail
 * according to FB.IsLoggedIn rather than the result passed in.
 */
using System.Collections.Generic;
using Facebook.Unity;

public class AppUsers
{
    public static AppUsers Instance = new AppUsers();

    public delegate void Delegate();

    public void LoginFBAndRegisterUser(Delegate success, Delegate fail)
    {
        FB.LogInWithPublishPermissions(new List<string> { "publish_actions" }, result =>
        {
            if (FB.IsLoggedIn)
                success();
            else
                fail();
        });
    }
}
