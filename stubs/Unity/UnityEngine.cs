// A plain stand-in for the Unity engine and its bridge to Android's Java classes: only what src/
// and the host call. Nothing is rendered: the screen and the cameras give blank frames.
// Engine.RunFrame runs one frame.
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine;

public static class Engine
{
    internal static List<GameObject> objects = new();
    internal static List<IEnumerator> coroutines = new();

    public static void RunFrame()
    {
        foreach (GameObject go in objects.ToArray())
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToArray())
                if (go.activeSelf && script.enabled)
                {
                    if (!script.started)
                    {
                        script.started = true;
                        script.Send("Start");
                    }
                    script.Send("Update");
                }
        Resume(yielded => yielded == null || yielded is WWW www && www.isDone);
        Resume(yielded => yielded is WaitForEndOfFrame);
    }

    public static void RunUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 500 && !done(); frame++)
        {
            RunFrame();
            Thread.Sleep(10);
        }
    }

    internal static void Step(IEnumerator routine)
    {
        coroutines.Remove(routine);
        if (routine.MoveNext())
            coroutines.Add(routine);
    }

    static void Resume(Func<object, bool> ready)
    {
        foreach (IEnumerator routine in coroutines.ToArray())
            if (ready(routine.Current))
                Step(routine);
    }
}

public class Object
{
    /// <summary>
    /// Only null counts as false here; Unity's bool conversion is also false for a destroyed
    /// object.
    /// </summary>
    public static implicit operator bool(Object obj) => obj != null;
}

public class GameObject : Object
{
    public string name;
    public Transform transform;
    public bool activeSelf { get; private set; } = true;
    internal List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        components.Add(transform = new Transform { gameObject = this });
        Engine.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        if (activeSelf)
            (component as Behaviour)?.Activate(true);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// Only this object's own scripts switch; children stay active, unlike Unity, where an inactive
    /// parent deactivates its children in the hierarchy.
    /// </summary>
    public void SetActive(bool value)
    {
        if (activeSelf == value)
            return;
        activeSelf = value;
        foreach (Behaviour behaviour in components.OfType<Behaviour>().ToArray())
            behaviour.Activate(value);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    bool m_enabled = true;
    bool awoken;

    public bool enabled
    {
        get => m_enabled;
        set
        {
            if (m_enabled == value)
                return;
            m_enabled = value;
            if (awoken && gameObject.activeSelf)
                Send(value ? "OnEnable" : "OnDisable");
        }
    }

    internal void Activate(bool active)
    {
        if (active && !awoken)
        {
            awoken = true;
            Send("Awake");
        }
        if (enabled)
            Send(active ? "OnEnable" : "OnDisable");
    }

    internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.Step(routine);
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Transform parent { get; private set; }
    List<Transform> children = new();

    /// <summary>
    /// Adds straight to localPosition; Unity's Translate moves along the object's own rotated axes
    /// in world space.
    /// </summary>
    public void Translate(Vector3 translation) => localPosition = new Vector3(localPosition.x + translation.x, localPosition.y + translation.y, localPosition.z + translation.z);

    /// <summary>
    /// A null parent throws here, while Unity's SetParent(null) makes a root object; localPosition
    /// is kept, not the world position as in Unity.
    /// </summary>
    public void SetParent(Transform newParent)
    {
        parent?.children.Remove(this);
        (parent = newParent).children.Add(this);
    }

    public Transform GetChild(int index) => children[index];

    public int GetSiblingIndex() => parent.children.IndexOf(this);
}

public class RectTransform
{
    public Rect rect;
}

/// <summary>
/// Only holds the type; AddComponent never adds the required component, unlike Unity.
/// </summary>
public class RequireComponent(Type type) : Attribute
{
    public Type type = type;
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public float sqrMagnitude => x * x + y * y + z * z;

    /// <summary>
    /// A zero vector becomes NaN here; Unity's Normalize sets a near-zero vector to zero.
    /// </summary>
    public void Normalize() => this *= 1 / MathF.Sqrt(sqrMagnitude);

    public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Rect(float x, float y, float width, float height)
{
    public float x = x, y = y, width = width, height = height;
}

/// <summary>A pixel, kept here as four bytes.</summary>
public struct Color
{
    public byte r, g, b, a;
}

public class Animator : Component
{
    Dictionary<string, float> floats = new();

    /// <summary>
    /// Any name is stored; Unity only sets parameters defined in the Animator's controller.
    /// </summary>
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
}

public static class Input
{
    /// <summary>
    /// Settable here; Unity's acceleration is read-only and comes from the device.
    /// </summary>
    public static Vector3 acceleration;
}

public static class Time
{
    /// <summary>
    /// A fixed, settable step; Unity's deltaTime is read-only and measured each frame.
    /// </summary>
    public static float deltaTime = 1 / 60f;
}

public static class Random
{
    public static int Range(int a, int b) => System.Random.Shared.Next(Math.Min(a, b), Math.Max(a, b));
}

public static class Screen
{
    public static int width = 1080, height = 1920;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    public static string persistentDataPath = Path.GetTempPath();
    public static string bundleIdentifier = "com.example.game";
    public static int loadedLevel;

    /// <summary>
    /// Takes effect at once, sends no OnDisable or OnDestroy and loads no objects; Unity destroys
    /// the old scene's objects with those messages and loads the level's own.
    /// </summary>
    public static void LoadLevel(int level)
    {
        loadedLevel = level;
        Engine.objects.Clear();
        Engine.coroutines.Clear();
    }
}

public static class Resources
{
    public static void UnloadUnusedAssets() { }
}

public enum TextureFormat { RGB24, RGBA32 }

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public class Texture2D : Texture
{
    Color[] pixels;

    public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = false) => (this.width, this.height, pixels) = (width, height, new Color[width * height]);

    public Color[] GetPixels() => (Color[])pixels.Clone();

    public void SetPixels(Color[] colors) => colors.CopyTo(pixels, 0);

    public void Apply() { }

    public void ReadPixels(Rect source, int destX, int destY)
    {
        int columns = Math.Min(Math.Min((int)source.width, Screen.width - (int)source.x), width - destX);
        for (int row = 0; row < source.height && source.y + row < Screen.height && destY + row < height; row++)
            for (int col = 0; col < columns; col++)
                pixels[(destY + row) * width + destX + col] = default;
    }

    public byte[] EncodeToPNG() => Encode((writer, data, stream) => writer.WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream));

    public byte[] EncodeToJPG() => Encode((writer, data, stream) => writer.WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75));

    byte[] Encode(Action<ImageWriter, byte[], Stream> write)
    {
        byte[] data = new byte[width * height * 4];
        FlipRows(MemoryMarshal.AsBytes(pixels.AsSpan()), data, width * 4);
        MemoryStream stream = new MemoryStream();
        write(new ImageWriter(), data, stream);
        return stream.ToArray();
    }

    internal static Texture2D Decode(byte[] bytes)
    {
        ImageResult image = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
        Texture2D texture = new Texture2D(image.Width, image.Height);
        FlipRows(image.Data, MemoryMarshal.AsBytes(texture.pixels.AsSpan()), image.Width * 4);
        return texture;
    }

    /// <summary>Textures keep rows from the bottom up, image files from the top down.</summary>
    static void FlipRows(Span<byte> from, Span<byte> to, int rowLength)
    {
        for (int row = 0; row < from.Length / rowLength; row++)
            from.Slice(row * rowLength, rowLength).CopyTo(to.Slice(to.Length - (row + 1) * rowLength));
    }
}

public struct WebCamDevice
{
    public string name;
    public bool isFrontFacing;
}

/// <summary>A camera that plays blank frames of the size asked for.</summary>
public class WebCamTexture : Texture
{
    public static WebCamDevice[] devices = [];
    public string deviceName;
    public bool isPlaying;

    public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) => (this.deviceName, width, height) = (deviceName, requestedWidth, requestedHeight);

    public void Play() => isPlaying = true;

    public void Stop() => isPlaying = false;

    public Color[] GetPixels() => new Color[width * height];
}

public class WaitForEndOfFrame;

public class WWWForm
{
    internal MultipartFormDataContent content = new();

    public void AddBinaryData(string fieldName, byte[] contents, string fileName) => content.Add(new ByteArrayContent(contents), fieldName, fileName);
}

/// <summary>A real HTTP request; HttpClient follows the HTTP_PROXY setting.</summary>
public class WWW
{
    static HttpClient client = new();
    Task<HttpResponseMessage> request;

    public WWW(string url) => request = client.GetAsync(url);

    public WWW(string url, WWWForm form) => request = client.PostAsync(url, form.content);

    public bool isDone => request.IsCompleted;

    public byte[] bytes => request.IsCompletedSuccessfully ? request.Result.Content.ReadAsByteArrayAsync().Result : [];

    public Texture2D texture => Texture2D.Decode(bytes);

    public string error => !request.IsCompletedSuccessfully ? request.Exception?.InnerException.Message
        : request.Result.IsSuccessStatusCode ? null : (int)request.Result.StatusCode + " " + request.Result.ReasonPhrase;
}

/// <summary>Stands in for a Java object: keeps each call made on it.</summary>
public class AndroidJavaObject(string className, params object[] args)
{
    /// <summary>The intent that currentActivity was last asked to start.</summary>
    public static AndroidJavaObject startedIntent;
    public string className = className;
    public object[] args = args;
    public List<(string method, object[] args)> calls = new();

    /// <summary>
    /// Returns this object for any method but exists, which checks its first constructor argument
    /// as a file path; Unity runs the Java method.
    /// </summary>
    public T Call<T>(string methodName, params object[] args)
    {
        Call(methodName, args);
        return (T)(methodName == "exists" ? File.Exists((string)this.args[0]) : (object)this);
    }

    public void Call(string methodName, params object[] args)
    {
        calls.Add((methodName, args));
        if (methodName == "startActivity")
            startedIntent = (AndroidJavaObject)args[0];
    }

    public override string ToString() => className + "(" + string.Join(", ", args) + ")";
}

public class AndroidJavaClass(string className) : AndroidJavaObject(className)
{
    // Gives currentActivity as an object, and any other static field as its full name.
    public T GetStatic<T>(string fieldName) => (T)(fieldName == "currentActivity" ? new AndroidJavaObject(className + "." + fieldName) : (object)(className + "." + fieldName));

    public T CallStatic<T>(string methodName, params object[] args) => (T)(object)new AndroidJavaObject(className + "." + methodName, args);
}
