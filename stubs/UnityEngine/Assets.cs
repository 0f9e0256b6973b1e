// Engine stand-in: assets (blank sprites, clips, textures), Resources prefabs and asset bundles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A blank placeholder picture named after what asked for it.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name };
    }

    /// <summary>A blank placeholder sound.</summary>
    public class AudioClip : Object
    {
    }

    /// <summary>A picture's size.</summary>
    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }

    /// <summary>A picture: LoadImage reads only the size of PNG and JPEG data; pixels set are kept.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 4)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                return true;
            }
            for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
            {
                if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3)
                {
                    height = data[i + 5] << 8 | data[i + 6];
                    width = data[i + 7] << 8 | data[i + 8];
                    return true;
                }
            }
            return false;
        }

        public Color[] GetPixels() => pixels != null ? (Color[])pixels.Clone() : new Color[width * height];

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = null;
            return true;
        }

        /// <summary>Screen pixels: nothing is rendered, so the texture stays blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>A JPEG header of the texture's size with no picture data (the texture is blank).</summary>
        public byte[] EncodeToJPG()
        {
            return new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0, 0xFF, 0xD9 };
        }
    }

    /// <summary>
    /// Assets by name. A GameObject is a prefab holding the project component of that name, if any;
    /// a component type gives that component on the named prefab; anything else a blank asset.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(GameObject));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject prefab = Prefab(path);
                return systemTypeInstance == typeof(GameObject) ? prefab : Part(prefab, systemTypeInstance);
            }
            return Blank(systemTypeInstance, path);
        }

        static Component Part(GameObject go, Type type)
        {
            Component found = go.components.FirstOrDefault(type.IsInstanceOfType);
            return found ?? (Engine.Concrete(type) is Type make ? Engine.AddFilled(go, make) : null);
        }

        static GameObject Prefab(string path)
        {
            if (!loaded.TryGetValue("prefab:" + path, out Object found))
            {
                var prefab = new GameObject(path, true) { blank = true, tag = Engine.PrefabTag(path) ?? "Untagged" };
                Type type = Engine.ProjectType(path);
                if (type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    Engine.AddFilled(prefab, type);
                }
                loaded["prefab:" + path] = found = prefab;
            }
            return (GameObject)found;
        }

        internal static Object Blank(Type type, string name)
        {
            string key = type.Name + ":" + name;
            if (!loaded.TryGetValue(key, out Object found))
            {
                found = type == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type);
                found.name = name;
                loaded[key] = found;
            }
            return found;
        }

        internal static void Clear() => loaded.Clear();
    }

    /// <summary>A downloaded bundle: a placeholder file listing asset names, one a line; its assets are blank.</summary>
    public class AssetBundle : Object
    {
        readonly HashSet<string> names;

        internal AssetBundle(string listing)
        {
            names = new HashSet<string>(listing.Split('\n').Select(n => n.Trim()).Where(n => n.Length > 0));
        }

        public bool Contains(string name) => names.Contains(name);

        public T LoadAsset<T>(string name) where T : Object => Contains(name) ? (T)Resources.Blank(typeof(T), name) : null;

        /// <summary>The bundle is gone (equals null); assets already loaded stay.</summary>
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }
}
