// Stand-in for the Unity engine's assets and downloads: Resources.Load reading Resources/<path>.*
// beside the program (text as TextAsset; textures, audio and prefabs as blank placeholders),
// AssetBundle over a local folder or zip, WWW and WWWForm over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; internal set; } = "";
        public override string ToString() => text;
    }

    public enum TextureFormat { Alpha8, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// format and mipmap are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        // A blank placeholder: only a PNG's size is read.
        public bool LoadImage(byte[] data)
        {
            // Any data of 24 bytes or more gives true without being decoded, whereas the engine
            // returns false for data that isn't a PNG or JPG. For a PNG, bytes 16 to 23 are the
            // big-endian width and height from its IHDR chunk. Any other image keeps its earlier
            // size, 2 by 2 from Resources.
            if (data == null || data.Length < 24) return false;
            if (data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The texture, rect and pivot are ignored, so the sprite carries no image or size.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// This is always 0 here, since no audio is decoded.
        /// </summary>
        public float length { get; internal set; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetColor(string name, Color c) => colors[name] = c;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    public static class Resources
    {
        static readonly string[] textExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
        static readonly string[] audioExt = { ".wav", ".mp3", ".ogg", ".aif" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out Object hit) && hit) return hit;
            Object found = LoadFrom(Root, path, type);
            if (found != null) cache[key] = found;
            return found;
        }

        // Loads path.* in a folder: the first file whose kind fits the type asked for.
        internal static Object LoadFrom(string folder, string path, Type type)
        {
            string dir = Path.GetDirectoryName(Path.Combine(folder, path));
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == file).OrderBy(f => f))
            {
                Object o = FromBytes(file, Path.GetExtension(f).ToLowerInvariant(), File.ReadAllBytes(f));
                if (o != null && type.IsInstanceOfType(o)) return o;
            }
            return null;
        }

        internal static Object FromBytes(string name, string ext, byte[] data)
        {
            Object o;
            if (imageExt.Contains(ext))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(data);
                o = tex;
            }
            else if (audioExt.Contains(ext)) o = new AudioClip();
            else if (ext == ".prefab") o = Prefab(name, Encoding.UTF8.GetString(data));
            else if (textExt.Contains(ext) || ext == "") o = new TextAsset(Encoding.UTF8.GetString(data));
            else return null;
            o.name = name;
            return o;
        }

        // A prefab file, in its plainest form: "Name: Type, Type" lines make objects with those
        // components (the first is the root, the rest its children), and "Type.field = Target" lines
        // point a field of a root component at a child of that name or at a root component's type.
        static GameObject Prefab(string name, string text)
        {
            GameObject root = null;
            foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    string[] target = line.Substring(0, eq).Trim().Split('.');
                    string value = line.Substring(eq + 1).Trim();
                    Component owner = root.GetComponent(target[0]);
                    var field = owner.GetType().GetField(target[1], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    Transform child = root.transform.Find(value);
                    field.SetValue(owner, child != null ? (object)child.gameObject : root.GetComponent(value));
                    continue;
                }
                int colon = line.IndexOf(':');
                var go = new GameObject(colon < 0 ? line : line.Substring(0, colon).Trim(), true);
                if (root == null) root = go;
                else go.transform.SetParent(root.transform, false);
                foreach (string typeName in (colon < 0 ? "" : line.Substring(colon + 1)).Split(',').Select(t => t.Trim()).Where(t => t.Length > 0))
                {
                    Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(x => x != null);
                    if (t == null) Debug.LogError("Prefab " + name + ": no component type " + typeName);
                    else go.AddComponent(t);
                }
            }
            return root ?? new GameObject(name, true);
        }
    }

    public class AssetBundle : Object
    {
        readonly string folder;
        readonly ZipArchive zip;
        internal AssetBundle(string folder, ZipArchive zip) { this.folder = folder; this.zip = zip; }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (folder != null) return Resources.LoadFrom(folder, name, type);
            foreach (ZipArchiveEntry e in zip.Entries.Where(e => Path.ChangeExtension(e.FullName, null) == name))
            {
                using (var ms = new MemoryStream())
                {
                    e.Open().CopyTo(ms);
                    Object o = Resources.FromBytes(Path.GetFileName(name), Path.GetExtension(e.Name).ToLowerInvariant(), ms.ToArray());
                    if (o != null && type.IsInstanceOfType(o)) return o;
                }
            }
            return null;
        }
        /// <summary>
        /// unloadAllLoadedObjects is ignored, so assets already loaded stay alive, whereas the
        /// engine destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { zip?.Dispose(); destroyed = true; }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
        /// <summary>
        /// This starts empty and gets no Content-Type, whereas the engine's form headers carry its
        /// content type. Here that type comes from Content() when the request is sent.
        /// </summary>
        public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();

        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
        public void AddField(string name, int value) => AddField(name, value.ToString());
        public void AddBinaryData(string name, byte[] data) => AddBinaryData(name, data, name + ".dat", "application/octet-stream");
        public void AddBinaryData(string name, byte[] data, string fileName, string mimeType) => files.Add((name, data, fileName, mimeType));

        public byte[] data
        {
            get
            {
                using (HttpContent c = Content()) return c.ReadAsByteArrayAsync().Result;
            }
        }

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var multi = new MultipartFormDataContent();
            foreach (var f in fields) multi.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files) multi.Add(new ByteArrayContent(f.data), f.name, f.file);
            return multi;
        }
    }

    // A request starts when it is made; isDone turns true when the answer (or error) is in.
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        byte[] body = new byte[0];
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null, null) { }
        public WWW(string url, WWWForm form) : this(url, null, form, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, null, headers) { }

        WWW(string url, byte[] post, WWWForm form, Dictionary<string, string> headers)
        {
            this.url = url;
            // A local file is read at once; a request over the network runs in the background.
            if (LocalPath() != null)
            {
                Fetch(post, form, headers);
                task = Task.CompletedTask;
            }
            else task = Task.Run(() => Fetch(post, form, headers));
        }

        // Nothing is cached here, so every version is fetched anew.
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public string url { get; }
        public bool isDone => task.IsCompleted;
        /// <summary>
        /// This is only ever 0 or 1, whereas the engine reports the fraction downloaded.
        /// </summary>
        public float progress => isDone ? 1 : 0;
        public string error { get; private set; }
        /// <summary>
        /// Reading bytes or text blocks the calling thread until the request ends, whereas the
        /// engine's WWW doesn't wait and gives empty data before isDone.
        /// </summary>
        public byte[] bytes { get { task.Wait(); return body; } }
        public string text { get { task.Wait(); return Encoding.UTF8.GetString(body); } }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public AssetBundle assetBundle
        {
            get
            {
                task.Wait();
                if (bundle != null || error != null) return bundle;
                string path = LocalPath();
                if (path != null && Directory.Exists(path)) bundle = new AssetBundle(path, null);
                else
                {
                    try { bundle = new AssetBundle(null, new ZipArchive(new MemoryStream(body))); }
                    catch (InvalidDataException) { Debug.LogError("Not an asset bundle: " + url); }
                }
                return bundle;
            }
        }

        // A file URL or a path; a relative path is taken from the program's folder.
        string LocalPath()
        {
            if (url.StartsWith("file://")) return new Uri(url).LocalPath;
            return url.Contains("://") ? null : Path.Combine(AppContext.BaseDirectory, url);
        }

        void Fetch(byte[] post, WWWForm form, Dictionary<string, string> headers)
        {
            try
            {
                string path = LocalPath();
                if (path != null)
                {
                    if (Directory.Exists(path)) return;
                    if (!File.Exists(path)) { error = "Couldn't open file " + path; return; }
                    body = File.ReadAllBytes(path);
                    return;
                }
                var req = new HttpRequestMessage(post == null && form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null) req.Content = form.Content();
                else if (post != null) req.Content = new ByteArrayContent(post);
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (HttpResponseMessage resp = client.SendAsync(req).Result)
                {
                    body = resp.Content.ReadAsByteArrayAsync().Result;
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers))
                        responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                error = (ex.InnerException ?? ex).Message;
            }
        }

        /// <summary>
        /// Dispose does nothing, so a running request goes on to its end, whereas the engine's
        /// Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }
}
