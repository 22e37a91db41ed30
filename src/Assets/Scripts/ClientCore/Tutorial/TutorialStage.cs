/*
 * Integer codes naming the steps of the tutorial script, with START as 0. The hundreds digit
 * follows the phase: 101–102 for the welcome texts, 201–230 for the training map, 301–312 for the
 * ship upgrade, 401–407 for the exam fight and 501–502 for the end.
 */
namespace UnityClient.Tutorial {
  
  /// <summary>
  /// Each constant has a distinct value, and within the 201–230 range no constant has 204.
  /// </summary>
  class TutorialStage {
    public const int START = 0;

    public const int WELCOME_TEXT_1 = 101;
    public const int WELCOME_TEXT_2 = 102;

    /// <summary>
    /// Numeric order does not follow declaration order. CONFIRM_CAMERA (211) and
    /// MOVEMENT_EXPLAIN_TEXT (212) are listed before CONFIRM_MOVEMENT (201), so comparing codes by
    /// size does not show which step is listed first.
    /// </summary>
    public const int CONFIRM_CAMERA = 211;
    public const int MOVEMENT_EXPLAIN_TEXT = 212;

    public const int CONFIRM_MOVEMENT = 201;
    public const int ATTACKING_EXPLAIN_TEXT = 202;

    public const int CONFIRM_ATTACKING = 203;

    public const int REQUEST_ATTACK_TRAINING = 222;
    public const int TARGET_KILLED = 213;
    public const int ATTACK_TRAINING = 220;
    public const int ATTENTION_AT_ENEMY1 = 214;
    public const int CONFIRM_ATTENTION = 217;
    public const int ENEMY1_DIE_WAITING = 226;
    public const int ENEMY1_ATTACKED = 221;

    public const int EXPLAIN_HEAL_BONUS = 229;
    public const int HEAL_BONUS_TAKEN = 230;
    public const int CONFIRM_BONUS = 215;
    public const int BONUS_TAKEN = 218;
    public const int ENEMY2_FIGHT = 216;
    public const int ENEMY2_DIE_WAITING = 227;
    public const int ENEMY2_DIE = 219;

    public const int SPRINGBOARD_EXPLAIN = 223;
    public const int JUMP_OVER_MOUNTAINS = 224;

    public const int ROCKET_ENEMY_EXPLAIN = 225;

    public const int TIME_TO_BOOST = 205;
    public const int CONFIRM_BOOST = 206;

    public const int AFTER_BOOST = 207;

    public const int ENEMY3_DIE_WAITING = 228;

    public const int ENEMY3_DIE = 208;

    public const int TRAINING_WIN_WINDOW = 209;

    public const int TRAINING_DONE = 210;

    /// <summary>
    /// UPGRADE_REQUIRED has the highest code of the 3xx group (312), yet it is declared first.
    /// </summary>
    public const int UPGRADE_REQUIRED = 312;

    public const int HOW_OPEN_SHIP_IMPROVE_WINDOW = 301;

    public const int SHIP_PARAMS_DESCR = 302;
    public const int PLAYERS_MONEY_DESCR = 311;
    public const int SHIP_IMPROVE_PANEL_DESCR = 303;

    public const int HOW_OPEN_BUY_ABILITY_WINDOW = 304;

    public const int HOW_CHOOSE_ABILITY = 305;
    public const int WAITING_BUY_ABILITY = 306;

    public const int FAREWELL_TEXT = 307;
    public const int FAREWELL_TEXT2 = 309;
    public const int ALREADY_BOUGHT_ABILITY = 310;

    public const int UPGRADE_DONE = 308;

    /// <summary>
    /// The exam group also breaks numeric order: ENEMY_DESCR (405) and WAIT_FOR_USE_ABILITY (406)
    /// come before FIGHTING (401).
    /// </summary>
    public const int ENEMY_DESCR = 405;
    public const int WAIT_FOR_USE_ABILITY = 406;
    public const int FIGHTING = 401;
    public const int BOSS_DIE = 407;

    public const int CONGRATULATION_TEXT = 402;
    public const int EXAM_WIN_WINDOW = 403;

    public const int EXAM_DONE = 404;

    /// <summary>
    /// The end text (502) is likewise declared ahead of TUTORIAL_DONE (501).
    /// </summary>
    public const int TUTORIAL_END_TEXT = 502;
    public const int TUTORIAL_DONE = 501;
  }
}
