using System;
using System.Linq;
using PathologicalGames;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs: one factory per pooled object, and the car that the menu and the round share.
/// </summary>
public static class Prefabs
{
    // Each car's normalSpeed, turnSpeed and impactForce, in CarAppearances order after None.
    static readonly (float, float, float)[] s_performance =
    {
        (25, 180, 15), (27, 160, 12), (22, 210, 11), (24, 170, 16),
        (20, 220, 10), (26, 190, 13), (23, 200, 14), (28, 150, 17),
        (33, 240, 21), (36, 235, 19), (31, 280, 18), (32, 250, 23),
        (30, 290, 20), (35, 260, 22), (34, 270, 24), (38, 230, 25),
    };

    /// <summary>
    /// Every pool a round spawns from.
    /// </summary>
    public static void RoundPools()
    {
        var objects = PoolManager.Pools.Create("GameObjects");
        foreach (var appearance in Enum.GetValues<CarAppearances>().Skip(1))
        {
            objects.AddPrefab("Car_" + appearance, () => CarPrefab(appearance));
        }
        objects.AddPrefab("Target", () => Trigger(Make.Renderer("Target", "Flag"), 0.5f));

        var ui = PoolManager.Pools.Create("UIElements");
        ui.AddPrefab("PlayerIndexMark", IndexMark);
        ui.AddPrefab("PlayersInfoItem", InfoItem);
        ui.AddPrefab("ReportItem", ReportRow);
        ui.AddPrefab("Score500", () => Popup("Score500"));
        ui.AddPrefab("Score1000", () => Popup("Score1000"));

        var effects = PoolManager.Pools.Create("Effects");
        effects.AddPrefab("Explosion", () => Animated("Explosion", true));
        effects.AddPrefab("Skull", Skull);

        ProjectilePool();
    }

    /// <summary>
    /// The "M" pool: projectiles and their warning and hit effects.
    /// </summary>
    public static void ProjectilePool()
    {
        var m = PoolManager.Pools.Create("M");
        m.AddPrefab("Missile", () => Trigger(Make.Renderer("Missile", "Projectiles/Missile"), 0.3f).AddComponent<Missile>().gameObject);
        m.AddPrefab("IceBall", () => Trigger(Make.Renderer("IceBall", "Projectiles/IceBall"), 0.3f).AddComponent<IceBall>().gameObject);
        m.AddPrefab("Warning", () => Animated("Warning", false));
        m.AddPrefab("IceBall_Hit", () => Animated("IceBall_Hit", true));
    }

    /// <summary>
    /// A car of that appearance, its player controller off until a player is bound to it.
    /// </summary>
    public static GameObject CarPrefab(CarAppearances appearance)
    {
        var go = Make.Object("Car_" + appearance);
        go.tag = "Car";
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<CircleCollider2D>().radius = 0.5f;
        go.AddComponent<AudioSource>();
        var body = go.AddComponent<Rigidbody2D>();
        body.mass = 1;
        body.drag = 3;
        var car = go.AddComponent<Car>();
        car.appearance = appearance;
        (car.normalSpeed, car.turnSpeed, car.impactForce) = s_performance[(int)appearance - 1];
        car.zoomEffect = Make.Renderer("ZoomEffect", "Effects/Zoom", go.transform, 0, -0.6f).gameObject;
        car.zoomEffect.SetActive(false);
        car.dustEffect = Make.Add<ParticleSystem>("DustEffect", go.transform, 0, -0.5f);
        go.AddComponent<AIController>();
        go.AddComponent<Seeker>();
        go.AddComponent<PlayerController>().enabled = false;
        return go;
    }

    static GameObject Trigger(SpriteRenderer renderer, float radius)
    {
        var circle = renderer.gameObject.AddComponent<CircleCollider2D>();
        circle.radius = radius;
        circle.isTrigger = true;
        return renderer.gameObject;
    }

    static GameObject IndexMark()
    {
        var mark = Make.Add<SpriteRenderer>("PlayerIndexMark").gameObject;
        mark.AddComponent<GameObjectTracker>().offset = new Vector3(0, 0.8f, 0);
        return mark;
    }

    static GameObject InfoItem()
    {
        var rect = Make.Ui("PlayersInfoItem");
        var item = rect.gameObject.AddComponent<PlayersInfoItem>();
        item.avatar = Make.Picture("avatar", rect, "UI/DefaultAvatar", -60, 0);
        item.username = Make.Label("username", rect, 20, 20);
        item.score = Make.Label("score", rect, 20, -20);
        item.colorMark = Make.Picture("colorMark", rect, "UI/ColorMark", -100, 0);
        return rect.gameObject;
    }

    static GameObject ReportRow()
    {
        var rect = Make.Ui("ReportItem");
        var item = rect.gameObject.AddComponent<ReportItem>();
        item.rankImage = Make.Picture("rankImage", rect, "UI/RankCar", -400, 0);
        item.rankValue = Make.Label("rankValue", rect, -300, 0);
        item.trophy = Make.Picture("trophy", rect, "UI/Trophy", -200, 0);
        item.trophy.gameObject.SetActive(false);
        item.nickname = Make.Label("nickname", rect, -50, 0);
        item.score = Make.Label("score", rect, 150, 0);
        item.snatch = Make.Label("snatch", rect, 300, 0);
        item.kill = Make.Label("kill", rect, 400, 0);
        return rect.gameObject;
    }

    static GameObject Popup(string name)
    {
        var popup = Make.Renderer(name, "UI/" + name).gameObject;
        popup.AddComponent<FloatingSprite>();
        popup.AddComponent<SelfDestruct>().lifespan = 2;
        return popup;
    }

    /// <summary>
    /// A few frames that loop, or play once and go back to their pool.
    /// </summary>
    static GameObject Animated(string name, bool once)
    {
        var go = Make.Renderer(name, $"Effects/{name}/0").gameObject;
        var animator = go.AddComponent<SimpleAnimator>();
        animator.sprites = Enumerable.Range(0, 4).Select(i => Make.Art($"Effects/{name}/{i}")).ToArray();
        animator.autoDestruct = once;
        if (once)
        {
            go.AddComponent<SelfDestruct>();
        }
        return go;
    }

    static GameObject Skull()
    {
        var go = Make.Add<ParticleSystem>("Skull").gameObject;
        var deactive = go.AddComponent<FX_AutoDeactive>();
        deactive.deactiveByPool = true;
        deactive.poolName = "Effects";
        return go;
    }
}
