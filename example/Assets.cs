/*
 * Creates every item, recipe, mixer object, placeholder sprite and audio clip that the two scenes
 * use, and stores them in static fields in a single pass of Make. Make must run before either
 * scene's Create, because the scenes read these fields and Clips directly. Calling Make again
 * clears the sprite cache and the clip table and replaces every object. Item and Recipe create
 * ScriptableObject instances. Sprite gives out one cached placeholder per name, so every lookup of
 * the same name returns the same object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>The project's assets, as the editor would keep them: item and recipe data, blank sprites, clips, the mixer.</summary>
public static class Assets
{
    public static ItemData Fat, Rope, FatCandle, WaxCandle, Food, Bottle, Bandage;
    public static RecipeData FatCandleRecipe, BandageRecipe;
    public static AudioMixer Mixer;
    public static AudioMixerGroup MasterGroup, SoundsGroup, AmbientGroup;
    public static readonly Dictionary<SoundID, AudioClip> Clips = new Dictionary<SoundID, AudioClip>();
    /// <summary>
    /// Sprite cache keyed by name. Sprite fills it lazily and Make empties it.
    /// </summary>
    static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    /// <summary>Sounds that loop: the ambience and the burning lights.</summary>
    public static readonly SoundID[] Loops =
    {
        SoundID.Amb_MusicMainMenu, SoundID.Amb_MusicGame1, SoundID.Amb_Skrip, SoundID.Amb_Volna_Loop, SoundID.Amb_SwayingRope,
        SoundID.Light_MatchBurn, SoundID.Light_FatCandleBurn, SoundID.Light_WaxCandleBurn
    };

    /// <summary>A blank placeholder sprite, one per name.</summary>
    public static Sprite Sprite(string name) =>
        sprites.TryGetValue(name, out Sprite s) ? s : sprites[name] = new Sprite { name = name };

    public static void Make()
    {
        // Clearing first means the icons made below are new sprites, not ones left over from an
        // earlier Make.
        sprites.Clear();
        Fat = Item("Жир", "resource_fat", "Кусок животного жира. Пригодится для свечи.");
        Rope = Item("Верёвка", "resource_rope", "Обрывок просмоленной верёвки.");
        FatCandle = Item("Жировая свечка", "light_fat_candle", "Коптит, но светит.");
        WaxCandle = Item("Восковая свечка", "light_wax_candle", "Ровное и долгое пламя.");
        Food = Item("Сухари", "food_crackers", "Чёрствые корабельные сухари.");
        Bottle = Item("Бутылка", "bottle", "Бутылка, в которую можно набрать воды.");
        Bandage = Item("Бандаж", "bandage", "Чистая тряпица для перевязки.");
        // Only the two candles become light sources and only the bottle gets its own type and a
        // stack limit of 1. The other items keep ItemData's defaults.
        FatCandle.itemType = WaxCandle.itemType = ItemType.LightSource;
        Bottle.itemType = ItemType.Bottle;
        Bottle.maxStackSize = 1;

        // Ingredients are passed as (item, amount) pairs, so the fat candle costs one fat and one
        // rope, and the bandage costs one rope.
        FatCandleRecipe = Recipe("Рецепт: Жировая свечка", FatCandle, (Fat, 1), (Rope, 1));
        BandageRecipe = Recipe("Рецепт: Бандаж", Bandage, (Rope, 1));

        Mixer = new AudioMixer { name = "MainMixer" };
        MasterGroup = new AudioMixerGroup { name = "Master" };
        SoundsGroup = new AudioMixerGroup { name = "Sounds" };
        AmbientGroup = new AudioMixerGroup { name = "Ambient" };

        Clips.Clear();
        // Every SoundID except None gets a silent mono clip at 44100 Hz. A looping ID gets 60 s
        // (2,646,000 samples) and any other ID gets 1 s (44,100 samples).
        foreach (SoundID id in Enum.GetValues<SoundID>())
        {
            if (id == SoundID.None) continue;
            float seconds = Array.IndexOf(Loops, id) >= 0 ? 60f : 1f;
            Clips[id] = AudioClip.Create(id.ToString(), (int)(seconds * 44100), 1, 44100, false);
        }
    }

    /// <summary>
    /// The name is used both as the asset name and as the display name. The icon comes from the
    /// shared cache, for example "icon_bottle" for the bottle.
    /// </summary>
    static ItemData Item(string name, string id, string description)
    {
        ItemData item = ScriptableObject.CreateInstance<ItemData>();
        item.name = name;
        item.itemId = id;
        item.displayName = name;
        item.description = description;
        item.icon = Sprite("icon_" + id);
        return item;
    }

    /// <summary>
    /// Each tuple becomes one Ingredient, in the order given, so the recipe lists its ingredients
    /// in the same order as the call.
    /// </summary>
    static RecipeData Recipe(string name, ItemData result, params (ItemData item, int amount)[] ingredients)
    {
        RecipeData recipe = ScriptableObject.CreateInstance<RecipeData>();
        recipe.name = name;
        recipe.resultItem = result;
        recipe.ingredients = Array.ConvertAll(ingredients, i => new Ingredient { item = i.item, amount = i.amount });
        return recipe;
    }
}
