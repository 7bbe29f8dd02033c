/// <summary>
/// Unity serializes enum fields by their integer value, so each member's number is what saved
/// scenes and prefabs store; renumbering or reusing a value silently retargets existing references.
/// </summary>
[System.Serializable]
public enum SoundID
{
    /// <summary>
    /// Minus one sits outside every real sound, marking "no sound".
    /// </summary>
    None = -1,

    // --- UI ---
    UI_ButtonClick = 0,
    UI_MenuMusic = 1,

    // --- Игрок: Предметы и Действия ---
    Player_DrinkBarrel = 2,
    Player_Bottle = 3,
    Player_Climb = 4,
    Player_AttackKnife = 5,
    Player_BreathingHeavy = 6,
    Player_TakeDamage = 7,
    Player_Eat = 8,
    Player_Drink = 9,
    Player_ThoughtVoice = 10,

    // --- Крыса ---
    Rat_Move = 11,
    Rat_Squeak = 12,
    Rat_Attack = 13,

    // --- Окружение: Дерево/Коробки ---
    Box_Hit = 14,
    Box_Break = 15,
    Chest_Open = 16,

    // --- Двери и Люки ---
    Door_Unlock = 17,

    // --- Атмосфера (Ambience) ---
    Amb_MusicMainMenu = 18,
    Amb_MusicGame1 = 19,
    Amb_WaterDrop = 20,
    Amb_Skrip = 21,
    Amb_SwayingRope = 22,
    Amb_ObjectFall = 23,
    Amb_Volna_Loop = 24,
    Amb_Seagulls = 25,
    Amb_DeckCreak = 26,

    // --- Факелы и Свечи (Отдельно) ---
    Light_MatchBurn = 27,       // Горит спичка (горящая палочка)
    Light_FatCandleBurn = 28,   // Горит жирная свеча
    Light_WaxCandleBurn = 29,   // Горит восковая
    Light_Ignite = 30,          // Зажигание чего-либо
    Light_Extinguish = 31,      // Тушение
    Player_WalkStep = 32,
    Player_CrawlStep = 33,
    Player_BoxDrag = 34,
    Player_Jump = 35,
    Player_Land = 36,
    Player_LedgeGrab = 37,
    Player_ClimbUp = 38,
    Player_Heal = 39,

    /// <summary>
    /// Values jump to 100 and 200, so later player and rat sounds get their own blocks without
    /// shifting earlier numbers.
    /// </summary>
    Player_TakeDamage_2 = 100,
    Player_Hmm = 101,

    Rat_Alert = 200,
    Rat_Jump = 201,
    Rat_Berserk = 202,
    Rat_Hit = 203,
    Rat_Death = 204,
    Rat_Step = 205,
    Rat_Step_Fast = 206,
}
