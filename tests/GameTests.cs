/*
 * Runs the game's scripts on the stub engine under xUnit, building each scene with the example's
 * Scene helpers and driving frames by hand. The constructor clears the level and resets several
 * statics, so each test starts with no objects, no coins, no loaded texture, no started intent and
 * no Facebook share, with deltaTime fixed at 0.1. Sharing is checked through what the Facebook and
 * Android stubs recorded, and the loading test uses an ID produced by a Facebook share made
 * earlier in the same test.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 5 to 8 need the image host replacement behind HTTP_PROXY, as .ci/run starts it.
public class GameTests
{
    public GameTests()
    {
        // LoadLevel drops the objects and coroutines left by the previous test, so frames run only
        // this test's scripts.
        Application.LoadLevel(1);
        Loader.coins = 0;
        Loader.texture = null;
        AndroidJavaObject.startedIntent = null;
        FB.Shared = default;
        Time.deltaTime = 0.1f;
    }

    /// <summary>
    /// Tilt (0.3, 0.4) has length 0.5 and (3, 4) has length 5, which is cut down to one, so the
    /// second row's moves are exactly twice the first's: 1.2 and 0.9 against 0.6 and 0.45.
    /// </summary>
    [Theory]
    [InlineData(0.3f, 0.4f, 0.6f, 0.45f)]
    [InlineData(3f, 4f, 1.2f, 0.9f)]
    public void TiltMovesTheCharacterClampedToLengthOne(float tiltX, float tiltY, float moveX, float moveZ)
    {
        GameObject character = Scene.Character();
        Input.acceleration = new Vector3(tiltX, tiltY, 0);
        Engine.RunFrame();
        Engine.RunFrame();

        // Two frames give two Updates, so the position is twice the per-frame move; x tilt moves
        // along x and y tilt along z.
        Assert.Equal(2 * moveX, character.transform.localPosition.x, 3);
        Assert.Equal(2 * moveZ, character.transform.localPosition.z, 3);
        // The Animator parameters are five times the per-frame move, e.g. 3 and 2.25 for the first
        // row.
        Assert.Equal(moveX * 5, character.GetComponent<Animator>().GetFloat("X"), 3);
        Assert.Equal(moveZ * 5, character.GetComponent<Animator>().GetFloat("Y"), 3);
    }

    [Fact]
    public void CoinsLandInsideTheBoundsOfBack()
    {
        // Each coin's position is read right after Scene.Coin, before any frame, over 200 coins
        // with an 800-wide Back.
        Vector3[] positions = Enumerable.Range(0, 200).Select(i => Scene.Coin(800).transform.localPosition).ToArray();

        Assert.All(positions, p => Assert.InRange(p.x, -200, 399));
        Assert.All(positions, p => Assert.InRange(p.y, -115, 174));
        // The spread must reach below 0 and above 200, so a fixed or one-sided position fails even
        // when it stays inside the bounds.
        Assert.True(positions.Min(p => p.x) < 0 && positions.Max(p => p.x) > 200);
    }

    [Fact]
    public void DisablerSetsItsObjectsBothWays()
    {
        GameObjectsDisabler disabler = Scene.Disabler(false, new GameObject("A"), new GameObject("B"));
        // Activation alone, with no frame, has already applied state false.
        Assert.All(disabler.gos, go => Assert.False(go.activeSelf));

        disabler.enabled = false;
        Assert.All(disabler.gos, go => Assert.True(go.activeSelf));
    }

    [Fact]
    public void PhotoFromTheLastFrontCameraMovesToTheNextStep()
    {
        // Two front cameras are listed, and the second, Front2, is expected; the back camera comes
        // last.
        WebCamTexture.devices = [new() { name = "Front1", isFrontFacing = true }, new() { name = "Front2", isFrontFacing = true }, new() { name = "Back" }];
        PhotoCamera camera = Scene.Camera();
        WebCamTexture webCam = (WebCamTexture)camera.goUserFace.GetComponent<RawImage>().texture;
        // The texture is read before any frame, so the camera was chosen during activation.
        Assert.Equal("Front2", webCam.deviceName);

        camera.TakePicture();
        Engine.RunUntil(() => !camera.gameObject.activeSelf);

        // After the picture the photo is 400 pixels tall, and the photo step's RawImage holds that
        // same texture.
        Assert.Equal(400, LoadMainImage.mainImage.height);
        Assert.Same(LoadMainImage.mainImage, camera.loadMainImage.GetComponent<RawImage>().texture);
        // The webcam is stopped once the picture is taken.
        Assert.False(webCam.isPlaying);
        Assert.True(camera.transform.parent.GetChild(1).gameObject.activeSelf);
    }

    [Fact]
    public void LoadAddsOneToTheSharedCount()
    {
        // Sharing 9 coins first leaves an image on the host under the shown ID; loading it adds
        // one, giving 10.
        Loader loader = Scene.Loader(ShareToFacebook("9").textId.text);
        loader.Load();
        Engine.RunUntil(() => loader.Step2.activeSelf);

        Assert.Equal(10, Loader.coins);
        // The loaded picture is the screen height less 100: 1920 - 100 = 1820 rows.
        Assert.Equal(Screen.height - 100, Loader.texture.height);
        Assert.False(loader.Step1.activeSelf);
    }

    [Theory]
    [InlineData("")]
    [InlineData("abcdef")]
    public void LoadIgnoresShortIds(string id)
    {
        Loader loader = Scene.Loader(id);
        loader.Load();
        // Twenty frames run with no stop condition, since nothing should change; the next test's
        // 8-character ID is the one that reaches the host.
        Enumerable.Range(0, 20).ToList().ForEach(i => Engine.RunFrame());

        Assert.False(loader.Step2.activeSelf);
    }

    // 9000 characters are too long for the host: 414, not 404.
    [Theory]
    [InlineData(8)]
    [InlineData(9000)]
    public void LoadOfAnUnknownIdMovesOnWithoutLoading(int length)
    {
        Loader loader = Scene.Loader(new string('u', length));
        loader.Load();
        Engine.RunUntil(() => loader.Step2.activeSelf);

        Assert.True(loader.Step2.activeSelf);
        // An ID the host does not know still moves to the next step but changes neither coins nor
        // texture.
        Assert.Equal(0, Loader.coins);
        Assert.Null(Loader.texture);
    }

    [Fact]
    public void ShareScreenShowsTheLoadedImageOnly()
    {
        FacebookShare share = Scene.Share("2");
        Assert.False(share.BackBack.activeSelf);
        Assert.Equal(" - ", share.textId.text);

        // With coins and a texture loaded, the second screen shows 6 in place of the 2 given and
        // puts the loaded texture on BackBack.
        Loader.coins = 6;
        Loader.texture = new Texture2D(4, 4);
        share = Scene.Share("2");
        Assert.Equal("6", share.textCoins.text);
        Assert.Same(Loader.texture, share.BackBack.GetComponent<RawImage>().texture);
    }

    [Theory]
    [InlineData("9", 9)]
    [InlineData("256", 255)]
    public void FacebookShareUploadsTheCountAndPostsThePicture(string coins, byte stored)
    {
        FacebookShare share = ShareToFacebook(coins);

        Assert.Equal("http://i.imgsafe.org/" + share.textId.text + ".png", FB.Shared.picture.ToString());
        // The uploaded image's last byte holds the coin count, capped at 255: "256" is stored as
        // 255.
        Assert.Equal(stored, LoadMainImage.bytesImage[^1]);
        // The first hidden object, Done, is shown again once the share is done.
        Assert.True(share.ObjsToHide[0].activeSelf);
    }

    [Fact]
    public void AndroidShareWritesTheImageAndStartsTheIntent() => AndroidShare(Scene.Share("4"));

    /// <summary>
    /// Runs the same Android checks after a Facebook share has already uploaded the image.
    /// </summary>
    [Fact]
    public void AndroidShareAfterFacebookShareReusesTheUpload() => AndroidShare(ShareToFacebook("4"));

    [Fact]
    public void DoneLoadsTheFirstLevel()
    {
        Scene.Share("1").ClickDone();

        Assert.Equal(0, Application.loadedLevel);
    }

    [Theory]
    [InlineData("a[1]b[2]", new[] { "1", "2" })]
    [InlineData("a[1", new string[0])]
    public void SubstringsFindsEachSpan(string text, string[] spans)
    {
        // An opening mark with no closing one yields no span.
        Assert.Equal(spans, new FacebookShare().Substrings(text, "[", "]", 0));
    }

    static FacebookShare ShareToFacebook(string coins)
    {
        FacebookShare share = Scene.Share(coins);
        Scene.Click(share.ButtonFacebookShare, () => FB.Shared.picture != null);
        return share;
    }

    static void AndroidShare(FacebookShare share)
    {
        string path = Path.Combine(Application.persistentDataPath, "moneyScreen.png");
        // The file is deleted first, so one left by an earlier run cannot pass the check.
        File.Delete(path);
        Scene.Click(share.ButtonAndroidShare, () => AndroidJavaObject.startedIntent != null);

        // The written file's last byte must equal the coin count shown.
        Assert.Equal(byte.Parse(share.textCoins.text), File.ReadAllBytes(path)[^1]);
        object[] stream = AndroidJavaObject.startedIntent.calls.Last().args;
        Assert.Equal("android.content.Intent.EXTRA_STREAM", stream[0]);
        // The stream extra's value wraps an object whose first argument is an object built from
        // the written file's path.
        Assert.Equal(path, ((AndroidJavaObject)((AndroidJavaObject)stream[1]).args[0]).args[0]);
        // The third call recorded on the intent carries text that includes the shown ID.
        Assert.Contains("ID: " + share.textId.text, (string)AndroidJavaObject.startedIntent.calls[2].args[1]);
    }
}
