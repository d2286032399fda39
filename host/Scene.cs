// The start's scene: does what loading the game's main scene does in Unity. It creates the game's objects
// in an order whose Awake calls find what they read, sets every field Unity would set from the scene
// (object references, inspector values, blank placeholder sprites, prefabs kept out of the scene), and
// only then lets the engine stand-in wake them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// DeclaredOnly returns each type's own fields. Fill and Field walk the base types themselves,
    /// so every field is visited once.
    /// </summary>
    const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// A fresh start of the app: clears all static state of the game and the stand-ins, then builds and
    /// wakes the main scene.
    /// </summary>
    public static void Load()
    {
        // Runs first, so singleton instances and events left from an earlier Load are gone before
        // the new objects exist.
        ResetStatics();
        var managers = new[]
        {
            typeof(PlayerDataManager), typeof(MultipleLanguageDatabase), typeof(GameManager), typeof(UIManager),
            typeof(GroceryStoreManager), typeof(ModalManager), typeof(IAPManager), typeof(SoundManager),
            typeof(FacebookAnalytics), typeof(TutorialManager), typeof(ScrollStage)
        }.Select(type => new GameObject(type.Name).AddComponent(type)).ToList();
        // Every manager is filled before SetValues, which reads objects Fill made, such as the
        // basket prefab, modal roots and tutorial parts.
        foreach (var manager in managers)
        {
            Fill(manager);
        }
        // Values and hierarchy are final before the engine wakes the objects, so Awake reads them
        // as set.
        SetValues();
        Engine.LoadScene();
    }

    static void SetValues()
    {
        var game = Find<GameManager>();
        // Boxed values must match the field's type exactly: 5f for a float, 26 for an int, 0.1 for
        // a double. Otherwise FieldInfo.SetValue throws.
        Set(game, "timeToMatureFruits", 5f);
        Set(game, "upgradeMaxStageLevel", 26);
        Set(game, "resetMaxStageLevel", 3);
        Set(game, "multiplierProfitResetPerc", 0.1);
        Set(game, "speedBoostNormal", 2);
        Set(game, "speedBoostAd", 4);
        Set(game, "upgradeMaxGroceryLevel", 100);
        Set(game, "timeToShowLadyBug", 90f);
        Set(game, "balanceToLevelUpValues", new double[] { 50, 100, 200, 400, 700, 1200, 2000, 3500, 6000, 10000 });

        var store = Find<GroceryStoreManager>();
        Set(store, "timeProcessInitial", 1.5f);
        Set(store, "timeProcessFinal", 0.3f);
        Set(store, "timeProcessPerLevel", 0.02f);
        Set(store, "capacityLevel1To21", new double[] { 2, 2, 3, 3, 4, 4, 5, 6, 7, 8, 10, 12, 14, 16, 18, 20, 24, 28, 32, 36 });
        Set(store, "capacityLevel21ToInfinity", new double[] { 4, 4.5, 5, 5.5, 6, 6.5, 7, 7.5, 8, 9 });
        Set(store, "costLevel21ToInfinity", new double[] { 30, 40, 55, 75, 100, 130, 170, 210, 250, 290 });

        Set(store, "positionSpawnFruitBasket", new Vector2(-300, -90));
        var basket = (Component)Get(store, "fruitBasketPrefab");
        // The basket is the prefab Fill made, because its field name contains "prefab". Its four
        // Image children sit under the prefab, not the scene.
        Set(basket, "imagesFruit", Enumerable.Range(0, 4).Select(i => Make(typeof(Image), "imagesFruit" + i, basket.transform)).Cast<Image>().ToArray());

        Set(Find<ModalManager>(), "timeAnimation", 0.3f);

        var ui = Find<UIManager>();
        foreach (var sprites in new[] { "spritesStageFruit", "spritesStageTree", "spritesStageTreeWhite" })
        {
            // Twenty named blank sprites per array, e.g. "spritesStageTree7".
            Set(ui, sprites, Enumerable.Range(0, 20).Select(i => new Sprite { name = sprites + i }).ToArray());
        }
        // Two rows of 13 trees across a stage's production area; each tree glows with its row neighbours
        // and the tree in the same column.
        ui.positionsTree = Enumerable.Range(0, 26).Select(i => new Vector2(-300 + (i / 2) * 50, i % 2 == 0 ? -20 : 30)).ToArray();
        // Same-row neighbours are two indices apart and the other row's tree is i ^ 1.
        // Out-of-range indices are dropped. Example: tree 0 gets {2, 1}, tree 25 gets {23, 24},
        // and tree 5 sits at (-200, 30).
        ui.listTreeAnimation = Enumerable.Range(0, 26).Select(i => new[] { i - 2, i + 2, i ^ 1 }.Where(j => j >= 0 && j < 26).ToArray()).ToArray();
        ui.positionsSpawnTubeFruits = new float[] { -20, 0, 20 };
        // Reparenting makes the children show and hide with their parent object.
        MoveUnder(ui, "buttonBoostSpeed", "imageBoostSpeedMask");
        MoveUnder(ui, "gameObjectActiveBoost", "textActiveBoostTime");
        MoveUnder(ui, "gameObjectActiveBoostSpeed", "textActiveBoostSpeedTime");

        foreach (var root in new[] { "stageUpgradeRectTransform", "levelUpgradeRectTransform", "rewardVideoRectTransform", "stageUnlockRectTransform", "stageUnlockedRectTransform", "simpleModalRectTransform" })
        {
            ((Component)Get(Find<ModalManager>(), root)).gameObject.SetActive(false);
        }
        MoveUnder(Find<ModalManager>(), "stageUpgradeGameObjectUpgradeContent", "stageUpgradeButtonPrice", "stageUpgradeTextPrice", "stageUpgradeTextUpgrade", "stageUpgradeImageArrowIcon");
        MoveUnder(Find<ModalManager>(), "stageUpgradeGameObjectResetContent", "stageUpgradeButtonReset", "stageUpgradeTextButtonReset", "stageUpgradeTextReset", "stageUpgradeImageMedalIcon");
        MoveUnder(Find<ModalManager>(), "rewardVideoButtonClaimVideo", "rewardVideoTextButtonClaimVideo");
        MoveUnder(Find<ModalManager>(), "simpleModalButtonNo", "simpleModalTextButtonNo");

        var tutorial = Find<TutorialManager>();
        foreach (var hint in new[] { new[] { "tapRectTransformTap", "tapTextTap" }, new[] { "tapRectTransformTap2", "tapTextTap2" }, new[] { "groceryStoreRectTransformHand", "groceryStoreTextSwipe" } })
        {
            // Each hint's parts go under a new inactive container named after the first field,
            // e.g. "tapRectTransformTapHint", so the hint starts hidden as one unit.
            var container = new GameObject(hint[0] + "Hint");
            container.transform.SetParent(tutorial.transform);
            container.SetActive(false);
            foreach (var field in hint)
            {
                ((Component)Get(tutorial, field)).transform.SetParent(container.transform);
            }
        }
    }

    /// <summary>
    /// Fills a component's object references as the scene would: a child object named after the field
    /// (arrays get three), a blank placeholder for sprites and clips, a separate object kept out of the
    /// scene for prefabs. The game's own components made here are filled the same way. A field under a
    /// [Header] goes under the section's first object, as the modals' parts sit under their panel.
    /// </summary>
    static void Fill(Component component)
    {
        // Walks from the concrete type up through the game's base classes. It stops before
        // MonoBehaviour, so Unity's own fields stay untouched. The section restarts at the
        // component for each type.
        for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            Transform section = component.transform;
            foreach (var field in type.GetFields(InstanceFields))
            {
                // Only public or [SerializeField] fields are filled, the ones a scene would carry.
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                {
                    continue;
                }
                bool header = field.GetCustomAttribute<HeaderAttribute>() != null;
                object value = field.GetValue(component);
                Type fieldType = field.FieldType;
                // Only null fields are filled. A field with an initializer keeps its value. Arrays
                // get three elements named e.g. "icons0" to "icons2", parented to the current
                // section.
                if (value == null && fieldType.IsArray && IsObject(fieldType.GetElementType()))
                {
                    var array = Array.CreateInstance(fieldType.GetElementType(), 3);
                    for (int i = 0; i < 3; i++)
                    {
                        array.SetValue(Make(fieldType.GetElementType(), field.Name + i, section), i);
                    }
                    field.SetValue(component, array);
                }
                else if (value == null && typeof(IList).IsAssignableFrom(fieldType) && fieldType.IsGenericType && IsObject(fieldType.GetGenericArguments()[0]))
                {
                    // Generic lists of objects start empty, not null.
                    field.SetValue(component, Activator.CreateInstance(fieldType));
                }
                else if (value == null && IsObject(fieldType))
                {
                    // A name containing "prefab", in any case, makes a root prefab outside the
                    // scene. A [Header] field goes under the component itself and becomes the
                    // section for the fields after it. Example: a header field "panel" and then
                    // "title" give panel/title.
                    value = field.Name.ToLower().Contains("prefab") ? MakePrefab(fieldType, field.Name) : Make(fieldType, field.Name, header ? component.transform : section);
                    field.SetValue(component, value);
                    if (header && value is Component first)
                    {
                        section = first.transform;
                    }
                }
                else if (fieldType == typeof(ScrollStageParams))
                {
                    var parameters = (ScrollStageParams)(value ?? new ScrollStageParams());
                    field.SetValue(component, parameters);
                    parameters.content = (RectTransform)Make(typeof(RectTransform), "content", component.transform);
                    var stage = (Stage)MakePrefab(typeof(Stage), "Stage");
                    stage.vel = 10;
                    parameters.itemPrefab = (RectTransform)stage.transform;
                }
            }
        }
    }

    static bool IsObject(Type type)
    {
        // A field typed plainly as UnityEngine.Object is excluded, since no concrete type is known
        // to make.
        return typeof(UnityEngine.Object).IsAssignableFrom(type) && type != typeof(UnityEngine.Object);
    }

    static object Make(Type type, string name, Transform parent)
    {
        if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
        {
            // Sprites, clips and other non-component assets become bare named instances with no
            // GameObject.
            var placeholder = (UnityEngine.Object)Activator.CreateInstance(type);
            placeholder.name = name;
            return placeholder;
        }
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        if (type == typeof(GameObject))
        {
            return go;
        }
        // Transform types reuse the object's own transform instead of adding a second one.
        var component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
        // Types with no namespace are the game's own classes. They are filled recursively, while
        // UnityEngine components are left as created.
        if (type.Namespace == null)
        {
            Fill(component);
        }
        return component;
    }

    static object MakePrefab(Type type, string name)
    {
        // A null parent keeps the prefab at the root, out of any scene object.
        var made = Make(type, name, null);
        Engine.MakePrefab(made is Component component ? component.gameObject : (GameObject)made);
        return made;
    }

    static void MoveUnder(Component owner, string parentField, params string[] fields)
    {
        // The parent field may hold a GameObject or a Component. Both resolve to a transform.
        var parent = Get(owner, parentField);
        foreach (var field in fields)
        {
            ((Component)Get(owner, field)).transform.SetParent(parent is GameObject go ? go.transform : ((Component)parent).transform);
        }
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    static FieldInfo Field(Type type, string name)
    {
        // Walks base types because the lookup uses DeclaredOnly. A misspelt name throws
        // MissingFieldException and stops the load.
        for (; type != null; type = type.BaseType)
        {
            var field = type.GetField(name, InstanceFields);
            if (field != null)
            {
                return field;
            }
        }
        throw new MissingFieldException(name);
    }

    public static object Get(object target, string field)
    {
        return Field(target.GetType(), field).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        Field(target.GetType(), field).SetValue(target, value);
    }

    /// <summary>
    /// What a new process has: every static field of the game and the stand-ins back at its initial
    /// state: value fields cleared, collections made anew, objects dropped. The stand-in store's records
    /// are the store's, not the app's, and stay.
    /// </summary>
    static void ResetStatics()
    {
        var assembly = typeof(GameManager).Assembly;
        foreach (var type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters && t != typeof(UnityEngine.Purchasing.StandInStore)))
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Constants and readonly fields are left as they are.
                if (field.IsLiteral || field.IsInitOnly)
                {
                    continue;
                }
                object value = field.GetValue(null);
                if (field.FieldType.IsValueType)
                {
                    // Value types return to their default: 0, false, or a zeroed struct.
                    field.SetValue(null, Activator.CreateInstance(field.FieldType));
                }
                else if (value != null && !(value is UnityEngine.Object) && !(value is Delegate) && value.GetType().GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(null, Activator.CreateInstance(value.GetType()));
                }
                else
                {
                    field.SetValue(null, null);
                }
            }
        }
    }
}
