using UnityEngine;

// Позволяет создавать рецепты прямо в редакторе: ПКМ -> Create -> Inventory -> Recipe Data
[CreateAssetMenu(fileName = "NewRecipe", menuName = "Inventory/Recipe Data")]
public class RecipeData : ScriptableObject
{
    /// <summary>
    /// Data only: a result item, the ingredients it uses up, and how many it produces.
    /// </summary>
    [Header("=== РЕЗУЛЬТАТ КРАФТА ===")]
    [Tooltip("Какой предмет мы получим в итоге")]
    public ItemData resultItem;
    
    [Header("=== ТРЕБУЕМЫЕ ИНГРЕДИЕНТЫ ===")]
    [Tooltip("Список предметов, которые будут поглощены при крафте")]
    public Ingredient[] ingredients;

    /// <summary>
    /// Number of resultItem produced by each craft.
    /// </summary>
    [Tooltip("Сколько штук создастся за один крафт")]
    public int resultAmount = 1;
}

/// <summary>
/// One recipe input: the item and how many of it a craft uses up.
/// </summary>
[System.Serializable]
public class Ingredient
{
    [Tooltip("Какой предмет нужен для крафта")]
    public ItemData item;
    [Tooltip("Сколько штук этого предмета уйдет в крафт")]
    public int amount = 1;
}
