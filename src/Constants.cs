/*
 * Holds the game's shared tuning values, enums, message texts and sound cue names as static
 * members of one class. The values are plain static fields, not const or readonly, so any code can
 * change them at run time and every reader then sees the new value. Other classes read them
 * directly; for example, AlarmSystem switches on Orientation and LoadScreen centres its screen
 * with FIXED_DRAWING_WIDTH and FIXED_DRAWING_HEIGHT. The SQUARED ranges are compared against
 * squared distances. LOSE_MESSAGE contains a {0} placeholder, so it has to go through a format
 * call with one argument before it is shown.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Minetix.Slink;

namespace Minetix.Slink
{
    class Constants
    {
        public static int MOUSE_SPEED = 1;

        // drawing constants
        public static int FIXED_DRAWING_WIDTH = 1024;
        /// <summary>
        /// LoadScreen centres its screen texture on half of these two values: a 400-wide texture
        /// lands at x = 512 - 200 = 312.
        /// </summary>
        public static int FIXED_DRAWING_HEIGHT = 768;

        // drawing constants when in widescreen mode
        public static int FIXED_DRAWING_WIDESCREEN_WIDTH = 1280;
        /// <summary>
        /// 1280 by 720 is a 16:9 area, while the standard pair above is 4:3.
        /// </summary>
        public static int FIXED_DRAWING_WIDESCREEN_HEIGHT = 720;

        public static float FUDGE_FACTOR = 36;          // center own light bug (walls are off by this number)

        // only draw lights etc if within range of the camera
        public static float ROOM_RANGE = 75000.0f;      // radius of sight

        // common colors
        public static Color FILL_COLOR = new Color(5, 5, 5);
        public static Color TEXT_SHADOW_COLOR = Color.Black;
        /// <summary>
        /// An alpha of 150 out of 255 makes shadows about 59 percent opaque, so what lies under
        /// them stays partly visible; FILL_COLOR above uses the three-value constructor, which
        /// leaves its alpha at 255.
        /// </summary>
        public static Color SHADOW_COLOR = new Color(0, 0, 0, 150);

        // color of player when in shadows
        public static Color PLAYER_IN_SHADOWS_COLOR = new Color(12, 12, 12, 255);

        // common values
        public static Byte TEXT_SHADOW_OFFSET = 2;

        // dimensions of player and security sprites
        public static Byte FRAME_WIDTH = 24;
        /// <summary>
        /// Byte fields limit these sizes to 0 through 255; the player frame is 24 by 40, and
        /// security frames are 5 taller at 45.
        /// </summary>
        public static Byte FRAME_HEIGHT = 40;
        public static Byte SECURITY_FRAME_HEIGHT = 45;

        // player flashlight values
        public static float FLASHLIGHT_RANGE = 150.0f;          // distance that flashlight beam travels
        /// <summary>
        /// Equal to FLASHLIGHT_RANGE at 150, so the player hears exactly as far as the beam
        /// reaches.
        /// </summary>
        public static float PLAYER_HEARING_RANGE = 150.0f;      // distance that player can hear noises
        public static Byte NOISE_MODIFIER = 50;                 // make it easier to see/hear noise meter

        // player argon spray
        public static Byte MAX_SPRAY = 5;                       // max number of times argon can be sprayed by player

        // player action ranges
        public static float ACTION_RANGE = 40.0f;               // distance that player can perform an action on an object

        // player action completion times (in seconds)
        public static float STEAL = 15.0f;                      // how fast player can steal an item
        /// <summary>
        /// The progress bar counts these STEAL, DISARM and PICK_LOCK values down one a second, so a
        /// higher value means the action takes longer.
        /// </summary>
        public static float DISARM = 20.0f;                     // how fast player can disarm alarm system
        /// <summary>
        /// At 10 this is the shortest of the three action times, against 15 for STEAL and 20 for
        /// DISARM.
        /// </summary>
        public static float PICK_LOCK = 10.0f;                  // how fast player can pick lock on a door

        // player movement rates
        public static float PLAYER_SNEAK_RATE = 35.0f;          // how fast a player moves in sneak mode
        /// <summary>
        /// Running at 90 is a little over 2.5 times the sneak rate of 35.
        /// </summary>
        public static float PLAYER_RUN_RATE = 90.0f;            // how fast a player moves in run mode

        // enemy movement rates
        public static float ENEMY_MOVE_RATE = 0.65f;            // how fast an enemy moves when patrolling
        /// <summary>
        /// Searching enemies move about 31 percent faster than patrolling ones, 0.85 against 0.65.
        /// </summary>
        public static float ENEMY_RUN_RATE = 0.85f;             // how fast an enemy moves when searching for player

        // enemy vision rate
        public static float ENEMY_SIGHT_RANGE_SQUARED = 90000;  // the (distance)^2 that an enemy can see a player within

        //security camera vision rate
        public static float CAMERA_SIGHT_RANGE_SQUARED = 250000;    // the (distance)^2 that a security camera can see a player within

        // enemy scan/track rates
        public static float SCAN_RATE = 0.65f;                  // how fast an enemy scans back/forth while on scanning
        public static int FRAME_PAUSE = 375;                    // how long an enemy should pause before scanning again
        /// <summary>
        /// Applied as plus and minus around the enemy's rotation, so the whole vision cone is 0.5
        /// wide in whatever angle unit that rotation uses.
        /// </summary>
        public static double FOV = 0.25;                        // +/- FOV + enemy rotation should equal enemy vision rays
        /// <summary>
        /// Declared as byte, so the painting count per level cannot go above 255.
        /// </summary>
        public static byte ART_COUNT = 15;                      // number of paintings per game level
        /// <summary>
        /// 625 is 25 squared, so tracking starts once the player has moved 25 units; squaring the
        /// same way puts enemy sight at 300 units (90000) and camera sight at 500 units (250000).
        /// </summary>
        public static float TRACK_DISTANCE_SQUARED = 625;       // once the player moves at least this distance enemy will start tracking

        // security laser beam duration in milliseconds
        public static int SHOW_BEAM_DURATION = 10000;           // element of randomness

        public static float ADJACENT_ROOM_RANGE = 5000;         // only adjacent room and global coordinates can be updated within this range

        public static double ACTION_INTERVAL = 500;             // how long until the next action can occur

        // mobile object types (for light sources)
        public enum MOBTypes
        {
            /// <summary>
            /// Enum members take the values 0, 1, 2 in declaration order, so inserting a member
            /// shifts every later value.
            /// </summary>
            PLAYER,
            GUARD,
            SENTRY,
        }

        // light types
        public enum LightTypes
        {
            /// <summary>
            /// Eight light kinds from WALL at 0 to FLOURESCENT at 7; LightSizes below groups the
            /// window and door kinds under WINDOW and DOOR, and has no entry for the last member.
            /// </summary>
            WALL,
            BASEMENT_WINDOW,
            NORMAL_WINDOW,
            SKYLIGHT,
            GLASS_DOOR,
            LG_CEILING,
            SM_CEILING,
            FLOURESCENT,
        }

        /// <summary>
        /// A static class nested in Constants and reached as Constants.LightSizes.WALL; the sizes
        /// are floats, which matches the float radius that LightSource takes in AlarmSystem.
        /// </summary>
        public static class LightSizes
        {
            // default light sizes
            public static float WALL = 64.0f;
            public static float LG_CEILING = 128.0f;
            public static float SM_CEILING = 64.0f;
            public static float WINDOW = 64.0f;
            /// <summary>
            /// SKYLIGHT at 256 is four times the 64 used for walls, windows, doors and small
            /// ceiling lights.
            /// </summary>
            public static float SKYLIGHT = 256.0f;
            public static float DOOR = 64.0f;
        }

        // security types
        public enum SecurityTypes
        {
            GUARD,
            CAMERA,
        }

        // game mode
        public enum GameModes
        {
            TUTORIAL,
            GAME,
        }

        // wall styles
        public enum WallTypes
        {
            GALLERY,
            OFFICE,
            CONCRETE,
            BLUEPRINT,
        }

        // door styles
        public enum DoorTypes
        {
            OPEN_ARCHWAY,
            CLOSED_ARCHWAY,
            CLOSED_DOOR,
            GLASS_DOOR,
            STAIRS_UP,
            STAIRS_DOWN,
            NO_WALL,
        }

        // rotation rules for drawing walls, doors, windows
        public enum Orientation
        {
            /// <summary>
            /// AlarmSystem handles NW and NE when it places its sprite and flips its lights for SW;
            /// it gives no special handling to the other members.
            /// </summary>
            NW,
            NE,
            SE,
            SW,
            MID,
            N,
            E,
            S,
            W,
        }

        // types of objects
        public enum ObjectTypes
        {
            /// <summary>
            /// Values run from PILLAR at 0 to TAPESTRY at 18, so adding members at the end keeps
            /// every existing value unchanged.
            /// </summary>
            PILLAR,
            DISPLAY,
            PLANT,
            ART,
            ALARM,
            DESK,
            CHAIR, 
            FILE_CABINET,
            EXIT_SIGN,
            SMALL_RUG,
            LARGE_RUG,
            PAINTING,
            SIGN,
            VELVET_ROPE,
            DECAL,
            SIGN_2,
            WARNING,
            STATIC_WINDOW,
            TAPESTRY,
        }

        // game states
        public enum GameStates
        {
            /// <summary>
            /// Thirteen states, from GAME at 0 to EXIT at 12; this GAME is a different member from
            /// GameModes.GAME, and the two enum types do not compare equal without a cast.
            /// </summary>
            GAME,
            LOSE_GAME,
            END_LEVEL,
            DIALOG,
            PAUSE,
            LOAD,
            MENU,
            BOOT,
            END_GAME,
            DEMO_SPLASH,
            SETTINGS,
            SAVE,
            EXIT,
        }

        // egress types
        public enum EgressTypes
        {
            /// <summary>
            /// NONE comes first and so is 0, which is the default value of any unset field of this
            /// enum type.
            /// </summary>
            NONE,
            WINDOW,
            DOOR,
        }

        public enum PlayerActions
        {
            /// <summary>
            /// NONE first gives it the value 0, so a freshly created field of this type reads as no
            /// action.
            /// </summary>
            NONE,
            STEAL,
            FLASHLIGHT,
            DISARM,
            PICKLOCK,
            RUN,
            SPRAY,
            USE_STAIRS,
        }

        // missions types
        public enum MissionTypes
        {
            THEFT,
            NON_THEFT,
        }

        // time and noise values
        public enum NoiseValues
        {
            /// <summary>
            /// Explicit values replace declaration order here. TURNING and SNEAKING are both 2, and
            /// DISARM and SPRAY are both 5, so those pairs compare equal, and converting 2 or 5
            /// back to a name may give either member; RUNNING at 20 is four times the loudest of
            /// the others.
            /// </summary>
            STILL = 1,
            TURNING = 2,
            SNEAKING = 2,
            STEAL = 3,
            DISARM = 5,
            LOCKPICK = 4,
            SPRAY = 5,
            RUNNING = 20,

        }

        // end game messages
        public static string LOSE_MESSAGE = "\"You got yourself caught? You were supposed to avoid being seen by\r\n" +
                                            "  the {0}!\r\n" + 
                                            "  You are not ready to work for me.\"\r\n\r\n" +
                                            " [ END OF TRANSMISSION ]";

        /// <summary>
        /// Like the other end messages, its lines are broken with \r\n, continued with two leading
        /// spaces, and followed by a blank line before the END OF TRANSMISSION footer.
        /// </summary>
        public static string TIME_OUT_MESSAGE = "\"Do you have broken leg? You are too slow, move faster!\r\n" +
                                                "  Nevermind, I'll find someone else who knows the meaning of a time limit.\"\r\n\r\n" +
                                                " [ END OF TRANSMISSION ]";

        /// <summary>
        /// Unlike LOSE_MESSAGE, this text has no placeholder.
        /// </summary>
        public static string BEAM_MESSAGE = "\"You got caught!\r\n" +
                                            "  You were supposed to avoid the security beam!\r\n" +
                                            "  You are not ready to work for me.\"\r\n\r\n" +
                                            " [ END OF TRANSMISSION ]";

        public static string END_OBJECTIVE_MESSAGE = "\"Excellent!\r\n" +
                                                     "  I will send you the next objective soon.\"\r\n\r\n" +
                                                     " [ END OF TRANSMISSION ]";

        public static string END_TASK_MESSAGE = "\"What took you so long?\r\n" +
                                                "  Are you sure you can handle this job?\"\r\n\r\n" +
                                                " [ END OF TRANSMISSION ]";

        public static string END_TUTORIAL_MESSAGE = "\"Congratulations.\r\n" +
                                                    "  I believe we can work together.\r\n" +
                                                    "  You will be contacted again soon.\"\r\n\r\n" +
                                                    " [ END OF TRANSMISSION ]";

        public static string DISARM_FAIL_MESSAGE = "\"You failed to disarm the security system. That is Theft 101.\r\n" +
                                                    "  You need to find a different career.\"\r\n\r\n" +
                                                    " [ END OF TRANSMISSION ]";

        public static string OBJECTIVE_FAIL_MESSAGE = "\"Are you blind or just stupid? You grabbed the wrong painting!\"\r\n" +
                                                       "  You need to find a different career.\r\n\r\n" +
                                                       " [ END OF TRANSMISSION ]";

        // cue strings
        public static string SELECT_CUE = "select";
        public static string PLAYER_FOOTSTEP_CUE = "player_footstep";
        public static string MENU_CUE = "menu";
        public static string GUARD_FOOTSTEPS_CUE = "guard_footsteps";
        public static string SENTRY_FOOTSTEPS_CUE = "sentry_footsteps";
        public static string MAIN_GAME_CUE = "game";
        public static string MAIN_GAME_CUE_ALT = "game2";
        public static string END_LEVEL_CUE = "endlevel";

        /// <summary>
        /// DEFAULT is 0 and so is the value of a new field of this type; the other members match
        /// the steal, lock pick, disarm and door actions.
        /// </summary>
        public enum CursorTypes
        {
            DEFAULT,
            STEAL,
            PICKLOCK,
            DISARM,
            OPEN_CLOSE_DOOR,
        }

        public enum Frames
        {
            /// <summary>
            /// Walking directions start at east and go round counter-clockwise through north, west
            /// and south, giving WALK_E the value 0 and WALK_SE the value 7; reordering them
            /// changes the number of each direction.
            /// </summary>
            WALK_E,
            WALK_NE,
            WALK_N,
            WALK_NW,
            WALK_W,
            WALK_SW,
            WALK_S,
            WALK_SE,
        }

        public enum EnemyActions
        {
            PATROL,
            SCAN,
            HEARD_SOUND,
            SAW_PLAYER,
        }

        /// <summary>
        /// Ten tutorial messages, in the order their text walks through the level, from the
        /// controls to the escape window; any code that reads this array by index will see every
        /// later tip shift if one is inserted. The text states five argon sprays and a 10-minute
        /// limit as fixed words, so changing MAX_SPRAY or a time limit does not change what the
        /// tips say.
        /// </summary>
        public static string[] TIPS = {"\"Welcome  Slink.  I  devised  this  test  to  determine if  you  are the\r\n" +
                                       "  right person to work for  me.  First,  you should  get  acquainted\r\n" +
                                       "  with the way I want things done. Left-click on the JOYSTICK  icon\r\n" +
                                       "  in the bottom right of the screen and learn the controls.\r\n" +
                                       "  The game is paused while the control window is displayed.\r\n\r\n" +
                                       "  Move to the door when you are ready.\r\n" +
                                       "  You have 10 minutes to complete this test.\"",

                                       "\"The door  to  the  next  room  is  locked.  You  will  need to pick  the\r\n" +
                                       "  lock in  order to  proceed.  Left-click  the  LOCKPICK  icon  and  then\r\n" +
                                       "  click on the door.  A RED highlight means you are  not close enough\r\n" +
                                       "  or  you are unable to  perform  the selected  action on  the object.\r\n" +
                                       "  Pay attention to  the  decibel  meter  above the player. Each action\r\n" +
                                       "  and  movement  creates  a  certain  level  of  noise.  The  more  noise\r\n" +
                                       "  you make,  the more likely you are to be discovered.\r\n" +
                                       "  When unlocked, open the door and walk slowly down the hallway.\"",

                                       "\"STOP!\r\n" +
                                       " At  the  end  of  the  hallway  is  a security  camera. Observe its\r\n" +
                                       " movement and move shadow to shadow to avoid detection.\r\n" +
                                       " The SKULL icon under your player  is GREEN if you are completely\r\n" +
                                       " concealed by the shadows and hidden.\r\n" +
                                       " If you experience trouble try going into RUN mode to reach each\r\n" +
                                       " shadow quicker.\r\n" +
                                       " Climb  up  the stairs  at the end of the hall, once you reach them.\"",

                                       "\"You are doing well, but it's about  to  get more difficult. If you\r\n" +
                                       " are in RUN mode switch back to SNEAK mode. You can not LISTEN\r\n" +
                                       " while in RUN mode and you will need to listen at the  next door\r\n" +
                                       " before unlocking it. The player display in the upper left corner\r\n" +
                                       " of the screen displays if you are in RUN or SNEAK mode.\r\n\r\n" +
                                       " Now move close to the door.\"",

                                       "\"This  door  is  locked  and  will  need  to  be  picked,  however,  there\r\n"+
                                       "  is a sentry in the next room. Listening at a closed door will show a\r\n"+
                                       "  near-by  guard's  footsteps.   Remaining  still  while  in  SNEAK  mode\r\n" +
                                       "  automatically   puts   you   into   LISTEN   mode.   The  EAR  icon  in  the \r\n" +
                                       "  upper  left  portion  of  the  screen shows if you are in LISTEN mode.\r\n"+
                                       "  Now  pick  the  lock  and  open  the  door  avoiding  the  guard.  Then \r\n" +
                                       "  make your way across the room to the next room.\r\n"+
                                       "  I don't need to tell you not to stand in an open doorway, right?\"",

                                       "\"Quickly move out of the doorway into the northeast corner of the\r\n" +
                                       "  room before the guard sees you.\"",

                                       "\"Notice the green rectangular light on the wall, that is the alarm\r\n" +
                                       "  system. It will need to be disarmed. Left-click the DISARM icon and\r\n" +
                                       "  then click on the alarm.\r\n\r\n" +
                                       "  Once the alarm is disarmed, move  down  the hall to the doorway,\r\n" +
                                       "  but do not enter the next room.\"",

                                       "\"This doorway is protected by a invisible security beam. In order to\r\n"+
                                       "  see the beam,  click the ARGON icon while facing the doorway, don't\r\n"+
                                       "  get too close though. The beam will appear for  a  short  duration.\r\n"+
                                       "  When  the  beam  is  at  the  top-most  position  RUN  through  the\r\n" +
                                       "  doorway into the next room.\r\n" +
                                       "  FYI, the ARGON can be sprayed five times before running out.\"",

                                       "\"Excellent!  Negotiating beams can be tricky.\r\n" +
                                       "  Now for the reason you are here. In the upper right corner  of your\r\n" +
                                       "  screen  is  the  level  objective.  Find  the  matching  painting  on the\r\n" +
                                       "  wall. Once you do, click the STEAL icon and then click the painting in\r\n" +
                                       "  order to steal it. When you have it, return to the room you started\r\n" +
                                       "  in (THE  ENTRY  ROOM  on  the  BASEMENT  level.) Room  and  floor names\r\n" +
                                       "  are displayed in the upper center of your screen.\"",

                                       "\"Well done!  Now get out of there.\r\n" +
                                       "  Move towards the open window on the southwest wall.\r\n" +
                                       "  Click on it to escape.\""};

        /// <summary>
        /// Thirteen one-line hints in capitals; the argon hint repeats the five uses held in
        /// MAX_SPRAY as fixed text.
        /// </summary>
        public static string[] HINTS = {"HAVING TROUBLE WITH SECURITY CAMERAS? TRY RUN MODE.",
                                        "HAVING TROUBLE WITH SECURITY BEAMS? TRY RUN MODE.",
                                        "HAVING TROUBLE WITH SECURITY BEAMS? CROSS WHEN THE BEAM IS AT ITS HIGHEST POINT.",
                                        "ALWAYS LISTEN AT A DOOR BEFORE OPENING IT.",
                                        "HAVING TROUBLE SEEING? USE THE FLASHLIGHT.",
                                        "NEVER RUN NEAR SECURITY GUARDS.",
                                        "REMEMBER TO DISARM THE ALARM SYSTEM.",
                                        "TIMING IS EVERYTHING.",
                                        "PRACTICE MAKES PERFECT.",
                                        "REMEMBER THE ARGON SPRAY ONLY HAS FIVE USES PER MISSION.",
                                        "THE SHADOWS ARE YOUR BEST FRIEND.",
                                        "NEVER USE THE FLASHLIGHT AROUND CAMERAS OR GUARDS",
                                        "USE THE ROOM BLUEPRINT TO PLAN YOUR STRATEGY."};
    }
}
