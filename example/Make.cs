using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The small constructors every scene builder and prefab factory shares: objects, UI, art, colliders.
/// </summary>
public static class Make
{
    public const int LevelBounds = 8;
    public const int Obstacles = 9;

    static readonly Vector2 s_arena = new Vector2(19.2f, 10.8f);

    public static GameObject Object(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
    {
        return Object(name, parent, x, y).AddComponent<T>();
    }

    public static Sprite Art(string path)
    {
        return Resources.Load<Sprite>("Arts/" + path);
    }

    public static SpriteRenderer Renderer(string name, string art, Transform parent = null, float x = 0, float y = 0)
    {
        var renderer = Add<SpriteRenderer>(name, parent, x, y);
        renderer.sprite = Art(art);
        return renderer;
    }

    /// <summary>
    /// A UI object placed at an anchored position.
    /// </summary>
    public static RectTransform Ui(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        if (parent != null)
        {
            rect.SetParent(parent);
        }
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    public static Image Picture(string name, Transform parent, string art, float x = 0, float y = 0)
    {
        var image = Ui(name, parent, x, y).gameObject.AddComponent<Image>();
        image.sprite = Art(art);
        return image;
    }

    public static Text Label(string name, Transform parent, float x = 0, float y = 0)
    {
        var text = Ui(name, parent, x, y).gameObject.AddComponent<Text>();
        text.font = Resources.Load<Font>("Font/BMFonts/numbers_white");
        text.color = Color.white;
        return text;
    }

    public static ProgressBar Bar(string name, Transform parent, float x, float y)
    {
        return Picture(name, parent, "UI/ProgressBar", x, y).gameObject.AddComponent<ProgressBar>();
    }

    public static BoxCollider2D Box(string name, Transform parent, float x, float y, float width, float height, bool trigger, int layer = 0)
    {
        var box = Add<BoxCollider2D>(name, parent, x, y);
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        box.gameObject.layer = layer;
        return box;
    }

    /// <summary>
    /// Walls just outside the arena on LevelBounds (dying there when dieType is set) and the "Map" area over it.
    /// </summary>
    public static Transform Arena(string name, string dieType)
    {
        var root = Object(name).transform;
        float w = s_arena.x / 2 + 0.5f, h = s_arena.y / 2 + 0.5f;
        float[,] walls = { { -w, 0, 1, 2 * h + 1 }, { w, 0, 1, 2 * h + 1 }, { 0, -h, 2 * w + 1, 1 }, { 0, h, 2 * w + 1, 1 } };
        for (int i = 0; i < 4; i++)
        {
            var wall = Box("LevelBounds", root, walls[i, 0], walls[i, 1], walls[i, 2], walls[i, 3], dieType != null, LevelBounds);
            if (dieType != null)
            {
                wall.gameObject.AddComponent<Boundry>().dieType = dieType;
            }
        }
        Box("Map", root, 0, 0, s_arena.x, s_arena.y, true);
        return root;
    }

    /// <summary>
    /// The emitter's object: a box big enough that projectiles spawned 10 units past the walls start inside it.
    /// </summary>
    public static GameObject EmitterArea(Transform parent)
    {
        return Box("ProjectileEmitter", parent, 0, 0, 60, 40, true).gameObject;
    }

    /// <summary>
    /// A vertical beam that destroys a car, off until an emitter fires it.
    /// </summary>
    public static GameObject Laser(Transform parent)
    {
        var laser = Box("Laser", parent, 0, 0, 1, 8, true);
        laser.gameObject.AddComponent<SpriteRenderer>().sprite = Art("Effects/Laser");
        laser.gameObject.AddComponent<Boundry>().dieType = "Destroy";
        laser.gameObject.SetActive(false);
        return laser.gameObject;
    }
}
