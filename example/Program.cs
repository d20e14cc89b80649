// The start. Unity can't be had, so this does Unity's part and no more: it creates the game's
// objects as its scenes would, sets their fields before they wake, runs the frames and gives the
// user's input: a tilt, the buttons pressed and the friend's ID from the first argument.
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

// Scene.Character activates the character at once, so Awake and OnEnable have already run; the
// tilt is set before any frame, so every Update reads it.
GameObject character = Scene.Character();
Input.acceleration = new Vector3(0.3f, 0.4f, 0);
// Start runs in the first frame just before the first Update, so two frames give each of the
// character's scripts one Start and two Updates.
Engine.RunFrame();
Engine.RunFrame();
Animator animator = character.GetComponent<Animator>();
Console.WriteLine($"Tilt {Input.acceleration}: character at {character.transform.localPosition}, Animator X {animator.GetFloat("X")}, Y {animator.GetFloat("Y")}");
// Scene.Coin activates the coin inside the call and no frame follows, so the printed position
// comes only from its Awake and OnEnable; its Back is 800 wide and 600 tall.
Console.WriteLine($"Coin at {Scene.Coin(800).transform.localPosition}");

// Activation inside Scene.Disabler already applies the state, false here, to the listed object, as
// the next line prints.
GameObjectsDisabler disabler = Scene.Disabler(false, new GameObject("Hint"));
Console.Write($"Disabler enabled: object active {disabler.gos[0].activeSelf}; ");
// An awake script on an active object gets OnDisable as soon as enabled turns false, so the object
// flips back without a frame.
disabler.enabled = false;
Console.WriteLine($"disabled: {disabler.gos[0].activeSelf}");

// The devices must be set before Scene.Camera, because the webcam texture on goUserFace is already
// in place when that call returns and no frame has run.
WebCamTexture.devices = [new() { name = "Back" }, new() { name = "Front", isFrontFacing = true }];
PhotoCamera camera = Scene.Camera();
camera.TakePicture();
// RunUntil stops after 500 frames with a 10 ms sleep each, so this gives up after roughly five
// seconds if the camera never deactivates.
Engine.RunUntil(() => !camera.gameObject.activeSelf);
// Child 1 of Steps is Play, which Scene.Camera placed right after the camera and left inactive.
Console.WriteLine($"Photo from {((WebCamTexture)camera.goUserFace.GetComponent<RawImage>().texture).deviceName}: {LoadMainImage.mainImage.width}x{LoadMainImage.mainImage.height}; next step shown {camera.transform.parent.GetChild(1).gameObject.activeSelf}");

// The ID is taken from the first argument; without one this step is skipped.
if (args.Length > 0)
{
    Loader loader = Scene.Loader(args[0]);
    loader.Load();
    Engine.RunUntil(() => loader.Step2.activeSelf);
    // The cast uses Object's conversion to bool, which is false only for null.
    Console.WriteLine($"ID {args[0]}: next step shown {loader.Step2.activeSelf}, picture loaded {(bool)Loader.texture}");
}

// Scene.Share runs one frame before returning, so the share screen's Start has run before its
// texts are read.
FacebookShare share = Scene.Share("3");
Console.WriteLine($"Share screen: coins {share.textCoins.text}, friend's picture shown {share.BackBack.activeSelf}");
// Clicking waits until the FeedShare stub has stored a picture, then runs one more frame.
Scene.Click(share.ButtonFacebookShare, () => FB.Shared.picture != null);
Console.WriteLine($"Shared to Facebook: ID {share.textId.text}, picture {FB.Shared.picture}");
// Waits until currentActivity has been asked to start an intent, whose recorded calls are then
// printed.
Scene.Click(share.ButtonAndroidShare, () => AndroidJavaObject.startedIntent != null);
foreach (var call in AndroidJavaObject.startedIntent.calls)
    Console.WriteLine($"Android intent {call.method}: {string.Join(", ", call.args)}");
// Application.loadedLevel shows the level that ClickDone led to; the stub's LoadLevel also drops
// every object and coroutine made so far.
share.ClickDone();
Console.WriteLine($"Done: level {Application.loadedLevel} loaded");

public static class Scene
{
    /// <summary>An inactive object, so that its scripts wake only once their fields are set.</summary>
    static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The script is added to an inactive object, so it gets Awake and OnEnable only when the
    /// caller activates it, after filling its fields.
    /// </summary>
    static T Script<T>(string name) where T : MonoBehaviour, new() => Inactive(name).AddComponent<T>();

    /// <summary>
    /// UI parts are plain components with no messages, so they can go on an active object at once.
    /// </summary>
    static T With<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    public static GameObject Character()
    {
        // Animator and ControllerUserInput are added while the object is inactive; SetActive(true)
        // then wakes the scripts in component order, AnimatorController before
        // ControllerUserInput.
        GameObject go = Script<AnimatorController>("Character").gameObject;
        go.AddComponent<Animator>();
        go.AddComponent<ControllerUserInput>();
        go.SetActive(true);
        return go;
    }

    public static CoinPos Coin(float backWidth)
    {
        CoinPos coin = Script<CoinPos>("Coin");
        coin.Back = With<Image>("Back");
        coin.Back.rectTransform.rect = new Rect(0, 0, backWidth, 600);
        coin.gameObject.SetActive(true);
        return coin;
    }

    public static GameObjectsDisabler Disabler(bool state, params GameObject[] gos)
    {
        GameObjectsDisabler disabler = Script<GameObjectsDisabler>("Disabler");
        (disabler.gos, disabler.state) = (gos, state);
        disabler.gameObject.SetActive(true);
        return disabler;
    }

    // The photo step, followed by the next step under the same parent.
    public static PhotoCamera Camera()
    {
        Transform steps = new GameObject("Steps").transform;
        LoadMainImage photo = Script<LoadMainImage>("Photo");
        // Disabled before activation, the photo script gets Awake but not OnEnable, so its texture
        // is set only when something enables it later.
        photo.enabled = false;
        photo.gameObject.AddComponent<RawImage>();
        photo.gameObject.SetActive(true);
        PhotoCamera camera = Script<PhotoCamera>("TakePhoto");
        // Disabled, NextSibling wakes without moving on; its OnEnable, which shows the next step
        // and hides this one, runs only once it is enabled.
        camera.gameObject.AddComponent<NextSibling>().enabled = false;
        camera.loadMainImage = photo;
        camera.goUserFace = With<RawImage>("UserFace").gameObject;
        // Parenting order sets sibling indexes: the camera is child 0 and Play child 1, which
        // NextSibling reaches with index + 1.
        camera.transform.SetParent(steps);
        Inactive("Play").transform.SetParent(steps);
        camera.gameObject.SetActive(true);
        return camera;
    }

    public static Loader Loader(string id)
    {
        Loader loader = Script<Loader>("EnterId");
        // Step1 is the loader's own object, so finishing the load hides the loader itself.
        loader.Step1 = loader.gameObject;
        loader.Step2 = Inactive("Next");
        loader.TextId = With<Text>("TextId");
        loader.TextId.text = id;
        loader.gameObject.SetActive(true);
        return loader;
    }

    public static FacebookShare Share(string coins)
    {
        FacebookShare share = Script<FacebookShare>("Share");
        share.Banner = With<Image>("Banner");
        share.Banner.rectTransform.rect = new Rect(0, 0, Screen.width, 100);
        share.ButtonFacebookShare = With<Button>("FacebookShare").gameObject;
        share.ButtonAndroidShare = With<Button>("AndroidShare").gameObject;
        share.ObjsToHide = [new GameObject("Done")];
        share.BackBack = With<RawImage>("BackBack").gameObject;
        share.textId = With<Text>("TextId");
        share.textCoins = With<Text>("TextCoins");
        share.textCoins.text = coins;
        share.gameObject.SetActive(true);
        // One frame runs so the share screen's Start has filled its texts before the caller reads
        // them.
        Engine.RunFrame();
        return share;
    }

    /// <summary>The user's click, then frames until done, and one more to show the outcome.</summary>
    public static void Click(GameObject button, Func<bool> done)
    {
        button.GetComponent<Button>().onClick.Invoke();
        Engine.RunUntil(done);
        Engine.RunFrame();
    }
}
