/*
 * Runs a text adventure inside a WPF UserControl. A Return in textBox1 sends the typed line to
 * input_command, which matches four-letter prefixes to a verb number and a NounType. do_command
 * then calls one verb handler and finishes with show_room in every case. Handlers change state by
 * moving ob entries between rooms, rewriting a few exits in p, changing cp and setting flags; an
 * item's room 0 means out of play and 18 means carried. show_room applies the per-turn alien shot
 * and fleet countdown, then rebuilds the room text, and OnRender paints that text plus the growing
 * message log. Hiding textBox1 in adventure_over marks the game as ended, and saving and loading
 * use the same fields, one per line, in one fixed order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

namespace MedievalSpaceWarrior
{
    /// <summary>
    /// Interaction logic for MainUserControl.xaml
    /// </summary>
    public partial class MainUserControl : UserControl
    {
        /// <summary>
        /// Not assigned in this class; each use checks it for null before calling
        /// EnableSaveGameMenuItem.
        /// </summary>
        public MainWindow owner;
        /// <summary>
        /// Rebuilt from scratch by show_room after every command and drawn at the top of the
        /// control; unlike the log it never accumulates.
        /// </summary>
        private string szRoomDescription;
        /// <summary>
        /// The message log. Handlers only append to it, trim_action_text cuts its oldest lines, and
        /// DrawContents places it so its last line sits just above the text box.
        /// </summary>
        private string szActionDescription;
        /// <summary>
        /// A room: its description and six exit targets in the order north, south, east, west, up,
        /// down, the same order as verbs 1 to 6 and the NounType values NORT to DOWN. An exit of 0
        /// means no way through; any other value is an index into p.
        /// </summary>
        private struct place
        {
            public string name;
            public int[] exit;

            public place(string theName, int north, int south, int east, int west, int up, int down)
            {
                // The array is allocated per room, and the struct holds a reference to it, so
                // writes such as p[8].exit[2] = 9 change the stored room directly.
                this.exit = new int[6];
                this.name = theName;
                this.exit[0] = north;
                this.exit[1] = south;
                this.exit[2] = east;
                this.exit[3] = west;
                this.exit[4] = up;
                this.exit[5] = down;
            }
        }
        /// <summary>
        /// A game item: its display name and its location, where room 0 means not yet in play or
        /// gone and 18 means carried by the player.
        /// </summary>
        private struct adventure_object
        {
            public string name;
            public int room;
            public adventure_object(string theName, int startingRoom)
            {
                this.name = theName;
                this.room = startingRoom;
            }
        }
        /// <summary>
        /// Each value equals the index of the same word in nnList inside input_command, so the
        /// search index can be cast straight to this enum; adding or removing a value means editing
        /// both lists together. NORT to DOWN are 1 to 6, so a value minus one is an exit index.
        /// </summary>
        private enum NounType
        {
            none = 0,
            NORT = 1,
            SOUT = 2,
            EAST = 3,
            WEST = 4,
            UP = 5,
            DOWN = 6,
            WIZA = 7,
            CAST = 8,
            RUBB = 9,
            FORG = 10,
            FURN = 11,
            LEVE = 12,
            SHAF = 13,
            WALL = 14,
            PANE = 15,
            ALIE = 16,
            TRAN = 17,
            TUBE = 18,
            PORT = 19,
            HATC = 20,
            STAT = 21,
            MAST = 22,
            RUBY = 23,
            EYE = 24,
            PROT = 25,
            FACE = 26,
            FIEL = 27,
            ENER = 28,
            VIEW = 29,
            SCRE = 30,
            ROWS = 31,
            COMP = 32,
            EART = 33,
            GOLD = 34,
            NUGG = 35,
            ROD = 36,
            BEAM = 37,
            RIFL = 38,
            HELM = 39,
            /// <summary>
            /// Occupies slot 40 so that every later value stays aligned with nnList.
            /// </summary>
            ____ = 40,
            FRAM = 41,
            MUSI = 42,
            SUIT = 43,
            ADAM = 44,
            NORM = 45,
            GLAS = 46,
            LIGH = 47,
            ASH = 48,
            ASHE = 49,
            LENS = 50,
            CHAR = 51,
            RE = 52,
            MI = 53,
            DO = 54,
            SOL = 55,
            BUTT = 56,
            SPAC = 57,
            SIGN = 58,
            GAME = 59,
            MAIN = 60,
            WOOD = 61,
            LOG = 62,
            CYLI = 63,
            STON = 64,
            INVE = 65,
            /// <summary>
            /// Search sentinel: it equals the length of nnList, so reaching it means no word
            /// matched, and nnList is never indexed past its end.
            /// </summary>
            last = 66
        }
        /// <summary>
        /// Rooms indexed by number; entry 0 is an empty placeholder, which lets 0 serve as "no
        /// exit".
        /// </summary>
        private place[] p;
        /// <summary>
        /// Items indexed by fixed numbers that the handlers hard-code, such as 30 for the beam
        /// rifle and 43 for the cylinder.
        /// </summary>
        private adventure_object[] ob;
        /// <summary>
        /// Index into p of the player's room. It starts at 1, movement and several handlers assign
        /// it directly, and 17 is the orbit room.
        /// </summary>
        private int cp;
        /// <summary>
        /// Recomputed by every show_room call; move_dir and verb_look read the value left by the
        /// previous command.
        /// </summary>
        private bool dark;
        /// <summary>
        /// Set by SAY MAINTENANCE in room 13; once set, pushing the computers ends the ship scene
        /// instead of doing nothing.
        /// </summary>
        private bool maintenance;
        /// <summary>
        /// Drops by one in each show_room call while the game is active, and reaching 0 there ends
        /// the game. verb_push can also set it to 0, which stops the countdown without that ending.
        /// </summary>
        private int turnsRemaining;
        /// <summary>
        /// The last note accepted toward the portal tune, or none when the tune is back at its
        /// start.
        /// </summary>
        private NounType previousNote;
        /// <summary>
        /// The words exactly as typed, kept for echoing in replies such as "take what?" and "You
        /// can't go to a ...".
        /// </summary>
        private string verb_str;
        private string noun_str;
        /// <summary>
        /// Shared source for the alien's shots in show_room.
        /// </summary>
        public Random rnd = new Random();
        /// <summary>
        /// initialize_game must run before show_room, which indexes p and ob. The intro text is
        /// assigned after show_room and replaces anything it appended; in room 1 at the start no
        /// alien is present and the countdown is far from 0, so nothing is lost.
        /// </summary>
        public MainUserControl()
        {
            InitializeComponent();
            this.initialize_game();
            this.show_room();
            this.szActionDescription = "A moment ago, you obeyed a message from a glowing stone which said, \"Pull rod\nto save the world.\"  Green light engulfed you, and you emerged in what seemed\nto be medieval Europe.\n\nIn some science fiction stories, it has been proposed that items may be made\n\"adamantine\" by having their substances stored in a large computer. That way,\nthings would last as long as the computer did.\n";
            this.textBox1.Focus();
        }
        /// <summary>
        /// The game text is painted here rather than held in controls, so every change needs
        /// InvalidateVisual before it appears.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            this.DrawContents(drawingContext);
        }
        /// <summary>
        /// Drops whole lines from the front until the log is at most 2048 characters. Example: a
        /// 2100-character log whose first newline is at index 60 loses 61 characters and ends at
        /// 2039. If no newline remains, it stops and leaves the log longer than the limit.
        /// </summary>
        private void trim_action_text()
        {
            while (this.szActionDescription.Length > 2048)
            {
                int at_newline = szActionDescription.IndexOf('\n');
                if (at_newline == -1)
                    return;
                this.szActionDescription = szActionDescription.Substring(at_newline + 1);
            }
        }
        /// <summary>
        /// Puts every room, item and flag into its starting state; it does not touch
        /// szActionDescription or textBox1.
        /// </summary>
        private void initialize_game()
        {
            // The north exit of room 7 and the east and down exits of room 8 start at 0 and are
            // opened during play; verb_save and verb_load store exactly these three. No listed
            // exit leads into rooms 4, 5 or 15, which are reached through verb_go nouns or
            // verb_touch. Room 17 is entered by verb_push, and all its exits lead back to itself.
            this.p = new place[] {  new place("", 0, 0, 0, 0, 0, 0),
					  new place("You are in the middle ages on a dirt hill", 0, 0, 2, 0, 0, 0),
					  new place("You are in the middle ages on a plain", 0, 0, 0, 1, 0, 0),
					  new place("You are in a pile of castle rubble", 0, 2, 0, 0, 0, 0),
					  new place("You are at the bottom of an odd vertical shaft", 0, 0, 0, 3, 0, 0),
					  new place("You are in a cylindrical transport tube", 0, 0, 6, 0, 0, 0),
					  new place("You are in the \"reception\" room of a space craft", 0, 0, 7, 0, 0, 0),
					  new place("You are in another \"reception\" station", 0, 0, 0, 6, 0, 0),
					  new place("You are at the east end of a hallway", 0, 0, 0, 14, 0, 0),
					  new place("You are in the Master's first chamber", 0, 0, 10, 8, 0, 0),
					  new place("You are in a twisting hallway", 11, 0, 0, 9, 0, 0),
					  new place("You are in the Master's second chamber", 0, 10, 0, 0, 0, 0),
					  new place("You're on a ledge in a large domed room", 0, 0, 0, 11, 0, 13),
					  new place("You are in the main computer room. An unnatural, purple light floods the\nentire cavernous chamber", 0, 0, 0, 0, 12, 0),
					  new place("You are at the west end of a hallway",0,7,8,0,0,0),
			          new place("You're on top of the statue",0, 0, 0, 0, 0, 8),
			          new place("You are in a lower storage room",0, 0, 0, 0, 8, 0),
			          new place("You are in orbit",17, 17, 17, 17, 17, 17)};

            // 49 slots. Slot 0 is a placeholder whose room is 0, and MapNounToObject returns 0 for
            // nouns without an item. Since no player room and not the carried value 18 is 0, such
            // lookups end in "You don't see it here." or "You aren't holding it.".
            this.ob = new adventure_object[48 + 1];
            this.ob[ 0] = new adventure_object("", 0);
            this.ob[ 1] = new adventure_object("Evil wizard", 2);	// Wizard
            this.ob[ 2] = new adventure_object("Sealed-off castle", 2);	// Castle, Keystone
            this.ob[ 3] = new adventure_object("Castle rubble", 0);	// Castle, Rubble
            this.ob[ 4] = new adventure_object("Ancient forging furnace", 0);	// Forge, Furnace
            this.ob[ 5] = new adventure_object("Working forging furnace", 0);	// Forge, Furnace
            this.ob[ 6] = new adventure_object("Huge black vertical shaft", 3);	// Shaft, Hole
            this.ob[ 7] = new adventure_object("The walls are glowing", 4);	// Wall 
            this.ob[ 8] = new adventure_object("Touch-sensor panel", 5);	// Pane, Touch-sensor
            this.ob[ 9] = new adventure_object("Armed alien", 6);	// Alien
            this.ob[10] = new adventure_object("Transport tube", 6);	// Tube, Transport
            this.ob[11] = new adventure_object("Alien impaled on rod", 0);	// Alien
            this.ob[12] = new adventure_object("Attacking alien", 7);	// Alien
            this.ob[13] = new adventure_object("Dead alien", 0);	// Alien
            this.ob[14] = new adventure_object("Closed portal", 7);	// Portal
            this.ob[15] = new adventure_object("Floor hatch", 8);	// Hatch, Floor
            this.ob[16] = new adventure_object("Gigantic stone statue", 8);	// Statue
            this.ob[17] = new adventure_object("Statue's single ruby eye", 15);	// Ruby
            this.ob[18] = new adventure_object("Closed portal", 8);	// Portal
            this.ob[19] = new adventure_object("Shiny circuit protector next to portal", 8);	// Protector
            this.ob[20] = new adventure_object("Sooty circuit protector", 0);	// Protector
            this.ob[21] = new adventure_object("You see the glowing face of the Master", 9);	// Face,Master
            this.ob[22] = new adventure_object("Closed portal marked \"The Master\"", 11);	// Portal
            this.ob[23] = new adventure_object("Highly charged force field", 0);	// Field
            this.ob[24] = new adventure_object("Viewscreen", 14);	// View,Screen
            this.ob[25] = new adventure_object("Rows and rows of computers", 13);	// Computers, Rows
            this.ob[26] = new adventure_object("Earth", 17);	// Earth
            this.ob[27] = new adventure_object("Gold nugget", 0);	// Gold, Nugget
            // Room 18 is the carried marker, so the iron rod starts in the player's hands.
            this.ob[28] = new adventure_object("Iron rod", 18);	// Rod
            this.ob[29] = new adventure_object("Pointed rod", 0);	// Rod
            this.ob[30] = new adventure_object("Beam rifle", 0);	// Rifle,Beam
            this.ob[31] = new adventure_object("Strange alien helmet", 0);	// Helmet
            this.ob[32] = new adventure_object("Empty glasses frame", 0);	// Frame
            this.ob[33] = new adventure_object("Sheet music", 0);	// Music
            this.ob[34] = new adventure_object("Adamantine space suit",16);	// Suit, Adamantine, Space
            // Entries 35, 37 and 39 are worn flags for the item just before each: room 18 means
            // worn, 0 means not. Being at 18 makes their name show in the inventory right after
            // the item, and verb_take leaves them out of the carry count.
            this.ob[35] = new adventure_object("Which you're wearing",  0);	
            this.ob[36] = new adventure_object("Normal space suit",16);	// Suit, Normal, Space
            this.ob[37] = new adventure_object("Which you're wearing",  0);	
            this.ob[38] = new adventure_object("Dark purple glasses",  0);	// Lights, Glasses
            this.ob[39] = new adventure_object("Which you're wearing",  0);	
            this.ob[40] = new adventure_object("Strange lit light",    0);	// Lights
            this.ob[41] = new adventure_object("Pile of ashes",     0);	// Ashes
            this.ob[42] = new adventure_object("Dark purple lenses",   15);	// Lenses
            this.ob[43] = new adventure_object("Strange cylinder", 16);	// CHARGE, CYLINDER
            this.ob[44] = new adventure_object("Strange unlit light", 16);	// Lights
            this.ob[45] = new adventure_object("Wooden log",  3);	// Wood, Log
            this.ob[46] = new adventure_object("Empty alien helmet",  0);	// Alien, Helmet
            this.ob[47] = new adventure_object("The evil wizard's glasses",  0);	// Glasses
            this.ob[48] = new adventure_object("Concave lenses",  0);	// Lenses

            // Initial player position 
            this.cp = 1;

            this.dark = false;
            this.maintenance = false;
            // The game is lost when this reaches 0 in show_room.
            this.turnsRemaining = 200;

            this.previousNote = NounType.none;
        }
        /*
         * ShowRoom()  -- Prints the description and properties of
         *		  of the current room.
         */
        private void show_room()
        {
            // Names in the same order as each room's exit array.
            string[] direction = { "North", "South", "East", "West", "Up", "Down" };

            // A hidden text box marks an ended game, so no shots are fired after it.
            if (textBox1.Visibility == System.Windows.Visibility.Visible)
            {
                // The armed alien (9) and the attacking alien (12) fire once per command while the
                // player shares their room.
                if (this.ob[12].room == this.cp || this.ob[9].room == this.cp)
                {
                    this.szActionDescription += "The alien shoots at you!\n";

                    // Next(1, 5) yields 1 to 4, so three times in four the shot misses. On a hit
                    // the player dies, unless the rifle is carried and Next(1, 3), which yields 1
                    // or 2, gives 1; then the rifle is knocked away instead. Death odds per shot
                    // are thus 1 in 4 without the rifle and 1 in 8 with it.
                    if (rnd.Next(1, 5) > 1)
                        this.szActionDescription += "It misses.\n";
                    else
                        if (this.ob[30].room == 18 /*IN_INVENTORY*/ && rnd.Next(1, 3) == 1)
                        {
                            this.szActionDescription += "It knocked the rifle out of your hand and onto the floor!\n";
                            // The rifle lands in the current room and can be taken again.
                            this.ob[30].room = this.cp;				/* Rifle */
                        }
                        else
                        {
                            this.szActionDescription += "It hit you! Your central nervous system suddenly doesn't want to cooperate.\n";
                            // adventure_over hides the text box, so the countdown below, which
                            // checks visibility again, is skipped in this same call.
                            this.adventure_over();
                        }
                }

            }

            // The turnsRemaining > 0 guard keeps a count already at 0, as after the computers
            // topple, from going negative or repeating the fleet message.
            if (textBox1.Visibility == System.Windows.Visibility.Visible && this.turnsRemaining > 0)
            {
                this.turnsRemaining--;
                if (this.turnsRemaining <= 0)
                {
                    this.szActionDescription += "The alien fleet has arrived!\n";
                    this.szActionDescription += "Future Earth has been taken over!\n";
                    this.adventure_over();
                }
            }

            // Darkness is recomputed from scratch each time; the first matching rule below sets it
            // and returns before any items are listed.
            this.dark = false;

            // Wearing the purple glasses (flag 39 at 18) while the lit light (40) is neither
            // carried nor here makes any room unreadable.
            if (this.ob[39].room == 18 /*IN_INVENTORY*/ && this.ob[40].room != 18 /*IN_INVENTORY*/ && this.ob[40].room != this.cp)
            {
                this.dark = true;
                this.szRoomDescription = "It's too purple to see!\n";
                return;
            }
            // Rooms 9, 10 and 11 stay dark unless the glasses are worn and the lit light is
            // carried or here. Example: in room 9 without the glasses, only the Master's glowing
            // face (21), which starts there, is still shown.
            if (this.cp > 8 && this.cp < 12 && (this.ob[39].room != 18 /*IN_INVENTORY*/ || (this.ob[40].room != 18 /*IN_INVENTORY*/ && this.ob[40].room != this.cp)))
            {
                this.dark = true;
                this.szRoomDescription = "It's too dark to see!\n";

                if (this.ob[21].room == this.cp)
                    this.szRoomDescription += this.ob[21].name + ".\n";

                return;
            }

            // Normal case: room name, then the items present, then the exits.
            this.szRoomDescription = this.p[this.cp].name + ".";

            bool title_printed = false;
            int items_len = 0;

            // Starts at 1 to skip the placeholder. Before a name that would push the line past 77
            // characters, a new line is started. Example: with 70 used and a 10-character name, 80
            // > 77 gives a new line, which then holds 13 (the name plus ".  ").
            for (int loop = 1; loop < ob.Length; loop++)
                if (this.ob[loop].room == this.cp)
                {
                    if (!title_printed)
                    {
                        this.szRoomDescription += "  Visible items:" + "\n" + "\n";
                        title_printed = true;
                    }
                    if ((this.ob[loop].name.Length + items_len) > 77)
                    {
                        this.szRoomDescription += "\n";
                        items_len = 0;
                    }
                    this.szRoomDescription += this.ob[loop].name + ".  ";
                    items_len += this.ob[loop].name.Length + 3;

                }

            title_printed = false;

            // Directions are listed in exit-array order, and only nonzero exits appear.
            for (int loop = 0; loop <= 5; loop++)
                if (this.p[this.cp].exit[loop] != 0)
                {
                    if (!title_printed)
                    {
                        this.szRoomDescription += "\n" + "\n" + "Obvious exits:";
                        title_printed = true;
                    }
                    this.szRoomDescription += " " + direction[loop];
                }
        }
        /// <summary>
        /// ptAction is the top-left of textBox1 in this control's coordinates. The log is placed so
        /// its bottom edge sits 5 pixels above the box, so it grows upward as lines are added. The
        /// room panel is painted after it on an opaque white band 2000 wide, covering any log text
        /// that has grown into the top of the control.
        /// </summary>
        private void DrawContents(DrawingContext dc)
        {
            Point ptAction = textBox1.TranslatePoint(new Point(0, 0), this);
            FormattedText textActionDescription = new FormattedText(
                                this.szActionDescription,
                                System.Globalization.CultureInfo.CurrentCulture,
                                FlowDirection.LeftToRight,
                                new Typeface("Verdana"),
                                12,
                                Brushes.Black);
            // Once the log is taller than the space above the box, this y becomes negative and the
            // oldest lines are drawn off the top.
            dc.DrawText(textActionDescription, new Point(5, ptAction.Y - textActionDescription.Height - 5));

            FormattedText textRoomDescription = new FormattedText(
                                this.szRoomDescription,
                                System.Globalization.CultureInfo.CurrentCulture,
                                FlowDirection.LeftToRight,
                                new Typeface("Verdana"),
                                12,
                                Brushes.Black);
            // The band is the room text's height plus 12 pixels, and the separator line sits 2
            // pixels above its bottom edge.
            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, 2000, textRoomDescription.Height + 12));
            dc.DrawText(textRoomDescription, new Point(5, 5));
            dc.DrawLine(new Pen(Brushes.Black, 1), new Point(0, textRoomDescription.Height + 10), new Point(2000, textRoomDescription.Height + 10));

            // The prompt is drawn only while the game is running, level with the text box.
            if (textBox1.Visibility == System.Windows.Visibility.Visible)
            {
                FormattedText textCommand = new FormattedText("  ------> What now? ",
                                System.Globalization.CultureInfo.CurrentCulture,
                                FlowDirection.LeftToRight,
                                new Typeface("Verdana"),
                                12,
                                Brushes.Black);
                dc.DrawText(textCommand, new Point(5, ptAction.Y + 4));
            }
        }
        /// <summary>
        /// Only Return acts. A command that fails to parse never reaches do_command, so it costs no
        /// turn and draws no alien shot. The box is cleared and the view redrawn either way.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string szCommand = this.textBox1.Text;

                int verb;
                NounType noun;
                if (input_command(szCommand, out verb, out noun))
                    this.do_command(verb, noun);

                this.textBox1.Text = String.Empty;

                this.trim_action_text();

                this.InvalidateVisual();
            }
        }
        /// <summary>
        /// Echoes the line into the log and splits it at the first space into a verb and a noun
        /// made of the rest. The first four letters of each, uppercased, are matched against vbList
        /// and nnList. It returns false, after writing a reason into the log, for an unknown verb,
        /// an unknown noun, or a bare SUIT or SPACE before the orbit room.
        /// </summary>
        private bool input_command(string szCommand, out int verb, out NounType noun)
        {
            // A verb's index here is the number do_command switches on. Entries 1 to 6 are the
            // one-letter directions in exit order. Matching is exact after truncation, so "north"
            // becomes "NORT", which is not in this list; only N, S, E, W, U and D move without GO.
            string[] vbList = { "",			//  0 -null-
					  "N",			//  1 NORT
					  "S",			//  2 SOUT
					  "E",			//  3 EAST
					  "W",			//  4 WEST
					  "U",			//  5 UP
					  "D",			//  6 DOWN
					  "GO",			//  7 GO
					  "ENTE",			//  8 ENTE
					  "CLIM",		//  9 CLIM
					  "GET",		// 10 GET
					  "TAKE",		// 11 TAKE
					  "PUT",		// 12 PUT
					  "DROP",		// 13 DROP
					  "I",			// 14 I
					  "INVE",		// 15 INVE
					  "L",			// 16 L
					  "LOOK",		// 17 LOOK
					  "EXAM",		// 18 EXAM
					  "SEAR",		// 19 SEAR
					  "HELP",		// 20 HELP
					  "QUIT",		// 21 END
					  "SAVE",		// 22 SAVE
					  "LOAD",		// 23 LOAD
					  "SCOR",		// 24 SCOR
					  "DIG",		// 25 DIG
					  "FIRE",		// 26 SHOOT
					  "SHOO",		// 27 SHOOT
					  "THRO",		// 28 throw
					  "SAY",		// 29 say
					  "SING",		// 30 sing
					  "CONN",		// 31 make
					  "MAKE",		// 32 make
					  "FIT",		// 33 make
					  "FIX",		// 34 fix
					  "LIGH",		// 35 LIGH
					  "ON",		// 36 LIGH
					  "UNLI",		// 37 LIGH
					  "OFF",		// 38 LIGH
					  "WEAR",		// 39 WEAR
					  "PUSH",		// 40 PUSH
					  "PRES",		// 41 PUSH
					  "TOUC",		// 42 TOUC
					  "READ",		// 43 READ
					  "RUB",		// 44 RUB
					  "FORG",		// 45 FORG
					  "HEAT",		// 46 FORG
					  "PULL",		// 47 PULL
					  "TURN",		// 48 TURN
					  "ROTA",		// 49 TURN
					  "OPEN",		// 50 OPEN
					  "P",			// 51 P
					  "GIVE",		// 52 GIVE
					  "REMO",		// 53 REMO
					  "UNWE",		// 54 UNWE
					  "BREA",		// 55 BREA
					  "STOP"};		// 56 STOP

            // The index of each word is its NounType value, so the two lists must change together.
            string[] nnList ={"",				// UNKNOW
					"NORT",
					"SOUT",
					"EAST",
					"WEST",
					"UP",
					"DOWN",
					"WIZA",			// Wizard
					"CAST",			// Castle, Keystone
					"RUBB",			// Castle, Rubble
					"FORG",			// Forge, Furnace
					"FURN",			// Forge, Furnace
					"LEVE",			// Lever
					"SHAF",			// Shaft, Hole
					"WALL",			// Wall
					"PANE",			// Panel
					"ALIE",		// Alien
					"TRAN",		// Transport
					"TUBE",		// Tube, Transport
					"PORT",		// Portal
					"HATC",		// Hatch, Floor
					"STAT",		// Statue, Master
					"MAST",		// Statue, Master
					"RUBY",		// Ruby
					"EYE",		// Eye, Ruby
					"PROT",		// Protector, Panel
					"FACE",		// Face, Master
					"FIEL",		// Field
					"ENER",		// Field Energy
					"VIEW",		// View, Screen
					"SCRE",		// Screen, View
					"ROWS",		// Computers, Rows
					"COMP",		// Computers
					"EART",		// Earth,
					"GOLD",		// Gold, Nugget
					"NUGG",		// Gold, Nugget
					"ROD",		// Rod, Iron rod, Pointed rod
					"BEAM",		// Rifle, Beam
					"RIFL",		// Beam Rifle
					"HELM",		// Helmet, Alien helmet
					"____",		// Unused
					"FRAM",		// Frame,
					"MUSI",		// Sheet Music,
					"SUIT",		// Suit, Adamantine,
					"ADAM",		// Adamantine,
					"NORM",		// Suit, Normal,
					"GLAS",		// Lights, Glasses
					"LIGH",		// Lights,
					"ASH",		// Ashes, Pile
					"ASHE",		// Ashes,
					"LENS",		// Lenses
					"CHAR",		// CHARGE, CYLINDER
					"RE",			// NOTE
					"MI",			// NOTE
					"DO",			// NOTE
					"SOL",			// NOTE
					"BUTT",		// Button
					"SPAC",		// Space
					"SIGN",		// Sign
					"GAME",		// Game
					"MAIN",		// Maintenance
					"WOOD",		// Wood, Log
					"LOG",			// Wood, Log
					"CYLI",		// CHARGE, CYLINDER
					"STON",		// Stone, Keystone,
					"INVE"		// Inventory,
								// "last" must follow the last noun. It must not have an abbreviation!
				};

            int loop;
            verb = 0;
            noun = NounType.none;
            verb_str = String.Empty;
            noun_str = String.Empty;

            // The echo goes in first so that any error message below follows the command it refers
            // to.
            this.szActionDescription += "  ------> What now? " + szCommand + "\n";

            /*
            * Parse the command into a verb and if necessary, a noun.
            */
            for (loop = 0; loop < szCommand.Length; loop++)
                if (szCommand[loop] == ' ')
                    break;

            // loop stops at the first space or at the end of the line. Example: "take gold nugget"
            // gives loop 4 and verb "take". An empty line gives an empty verb, which matches
            // nothing because the search below starts at 1, so it is reported as an unknown verb.
            verb_str = szCommand.Substring(0, loop);

            // A noun is looked for only when the verb part is shorter than 30 characters. Without
            // a space, loop equals the length and the scan below finds nothing.
            if (loop < 30)	/* Check if a noun is there */
            {
                int post_spaces;

                // Skips any run of spaces, and everything after it, including further words,
                // becomes noun_str. Example: "take gold nugget" gives "gold nugget", later cut to
                // "GOLD".
                for (post_spaces = loop; post_spaces < szCommand.Length; post_spaces++)
                    if (szCommand[post_spaces] != ' ')
                        break;

                if (post_spaces < szCommand.Length)
                    noun_str = szCommand.Substring(post_spaces);
            }

            /*
            * Compare the commands
            */

            string command_to_check = verb_str;
            // Example: "examine" becomes "EXAM", verb 18. Words shorter than a list entry do not
            // match it: "TAK" is not "TAKE".
            if (command_to_check.Length > 4)
                command_to_check = command_to_check.Substring(0, 4);
            command_to_check = command_to_check.ToUpper();

            // On exit, loop holds the matching index, or vbList.Length when there is no match.
            for (loop = 1; loop < vbList.Length && command_to_check != vbList[loop]; loop++) ;

            if (loop < vbList.Length)
                verb = loop;
            else
            {
                this.szActionDescription += "I don't know how to \"" + verb_str + "\" something." + "\n";
                return false;
            }


            if (noun_str != String.Empty)
            {
                string noun_to_check = noun_str;
                if (noun_to_check.Length > 4)
                    noun_to_check = noun_to_check.Substring(0, 4);
                noun_to_check = noun_to_check.ToUpper();

                NounType n = NounType.none;	/* Check if the second word is in the known vocabulary */
                // Starts at 1 and stops at last; because last equals nnList.Length, the cast index
                // is always in range.
                for (++n; n != NounType.last && noun_to_check != nnList[(int)n]; ++n) ;

                if (n != NounType.last)
                    noun = n;
                else
                {
                    this.szActionDescription += "I don't know what \"" + noun_str + "\" is." + "\n";
                    return false;
                }
            }



            // SUIT and SPAC are refused as ambiguous before the orbit room (17). There they pass,
            // and MapNounToObject picks the normal suit if it is at the given location, else the
            // adamantine one. Example: "drop suit" on the ship is rejected here and costs no turn.
            if (
                (noun == NounType.SUIT || noun == NounType.SPAC)
                &&
                cp < 17
               )
            {
                this.szActionDescription += "Say again but specify which suit, NORMAL or ADAMANTINE." + "\n";
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Dispatches on the verb number from vbList. show_room runs after every handler, whether
        /// or not it succeeded, so each parsed command costs a turn and gives a present alien a
        /// shot.
        /// </summary>
        private void do_command(int verb, NounType noun)
        {
            switch (verb)
            {
                case (1):
                case (2):
                case (3):
                case (4):
                case (5):
                case (6):
                    // Verbs 1 to 6 are the directions, so verb - 1 is the exit index: E is verb 3,
                    // index 2.
                    this.move_dir(verb - 1);
                    break;
                case (7): // GO
                case (8): // ENTE
                case (9): // CLIM
                    this.verb_go(noun);
                    break;
                case (10): // GET
                case (11): // TAKE
                    this.verb_take(noun);
                    break;
                case (12): // PUT
                case (13): // DROP
                    this.verb_drop(noun);
                    break;
                case (14): // I
                case (15): // INVE
                    this.verb_inventory();
                    break;
                case (16): // L
                case (17): // LOOK
                case (18): // EXAM
                case (19): // SEAR
                    this.verb_look(noun);
                    break;
                case (20): // HELP
                    this.verb_help();
                    break;
                case (21): // QUIT
                    this.adventure_over();
                    break;
                case (22): // SAVE
                    this.verb_save();
                    break;
                case (23): // LOAD
                    this.verb_load();
                    break;
                case (24): //  SCOR
                    this.verb_score();
                    break;
                case (25): // DIG
                    this.verb_dig();
                    break;
                case (26): // FIRE
                    this.verb_fire(noun);
                    break;
                case (27): // SHOO
                    this.verb_shoot(noun);
                    break;
                case (28): // THRO
                    this.verb_throw(noun);
                    break;
                case (29): // SAY
                    this.verb_say(noun);
                    break;
                case (30): // SING
                    this.verb_sing(noun);
                    break;
                case (31): // CONN
                case (32): // MAKE
                case (33): // FIT
                case (34): // FIX
                    this.verb_make();
                    break;
                case (35): // LIGH
                case (36): // ON
                    this.verb_light();
                    break;
                case (37): // UNLI
                case (38): // OFF
                    this.verb_unlight();
                    break;
                case (39): // WEAR
                    this.verb_wear(noun);
                    break;
                case (40): // PUSH
                case (41): // PRES
                    this.verb_push(noun);
                    break;
                case (42): // TOUC
                    this.verb_touch(noun);
                    break;
                case (43): // READ
                    this.verb_read(noun);
                    break;
                case (44): // RUB
                    this.verb_rub(noun);
                    break;
                case (45): // FORG
                case (46): // HEAT
                    this.verb_forge(noun);
                    break;
                case (47): // PULL
                    this.verb_pull(noun);
                    break;
                case (48): // TURN
                case (49): // ROTA
                    this.verb_turn(noun);
                    break;
                case (50): // OPEN
                    this.verb_open();
                    break;
                // P and GIVE share the drop handler, which is how giving the nugget to the wizard
                // is handled.
                case (51): // P
                case (52): // GIVE
                    this.verb_drop(noun);
                    break;
                case (53): // REMO
                case (54): // UNWE
                    this.verb_remove(noun);
                    break;
                case (55): // BREA
                case (56): // STOP
                    this.verb_break(noun);
                    break;
            }
            this.show_room();
        }

        /// <summary>
        /// Moving in the dark always prints a warning. If there is no exit that way the player
        /// dies, and the usual no-exit message below still follows, because nothing returns early.
        /// </summary>
        private void move_dir(int direc)
        {
            if (this.dark)
            {
                this.szActionDescription += "It's dangerous to move in the dark!\n";
                if (this.p[this.cp].exit[direc] == 0)
                {
                    this.szActionDescription += "You ran into a wall and broke every bone in your body!  You're dead!\n";
                    this.adventure_over();
                }
            }

            if (this.p[this.cp].exit[direc] == 0)
            {
                this.szActionDescription += "There is no way to go that direction." + "\n";
            }
            else if (this.ob[9].room == this.cp && direc == 2)	/* The armed alien blocks the way east */
            {
                // The armed alien (9) blocks only east; it starts in room 6, whose east exit leads
                // to room 7.
                this.szActionDescription += "Do you think that alien is going to let you by?" + "\n";
            }
            else
            {
                // The new room's description comes from the show_room call in do_command.
                this.cp = this.p[this.cp].exit[direc];
                this.szActionDescription += "Ok" + "\n";
            }
        }

        /// <summary>
        /// Uses the verb as typed, not its four-letter form.
        /// </summary>
        private void verb_what()
        {
            this.szActionDescription += verb_str + " what?\n";
        }

        /// <summary>
        /// Handles GO, ENTER and CLIMB. A direction noun moves as the one-letter verb would, and
        /// some item nouns lead into rooms that no exit reaches.
        /// </summary>
        private void verb_go(NounType noun)
        {
            switch (noun)
            {
                case NounType.none:
                    this.szActionDescription += verb_str + " where?\n";
                    break;

                case NounType.NORT:
                case NounType.SOUT:
                case NounType.EAST:
                case NounType.WEST:
                case NounType.UP:
                case NounType.DOWN:
                    // NORT to DOWN are 1 to 6, so the value minus one is the exit index.
                    this.move_dir((int)noun - 1);
                    break;

                case NounType.CAST:
                case NounType.RUBB:

                    // The rubble (3) appears only where the keystone was pulled, in room 2.
                    // Entering it leads to room 3, whose south exit returns to room 2.
                    if (this.ob[3].room != this.cp)
                        this.szActionDescription += "You can't do that ... yet!\n";
                    else
                    {
                        this.cp = 3;
                        this.szActionDescription += "Ok\n";
                    }
                    break;

                case NounType.STAT:
                case NounType.MAST:
                    // Climbing the statue (16, in room 8) leads to room 15. Where the Master's
                    // face (21) is shown instead, the player only passes through it.
                    if (this.ob[16].room != this.cp)
                    {
                        if (this.ob[21].room == this.cp)
                            this.szActionDescription += "You pass right through the image.\n";
                        else
                            this.szActionDescription += "You don't see it here.\n";
                    }
                    else
                    {
                        this.cp = 15;
                        this.szActionDescription += "Ok\n";
                    }
                    break;

                case NounType.FIEL:
                case NounType.ENER:
                    // The force field (23) appears where the cylinder destroyed the Master's
                    // portal, in room 11, and leads to room 12.
                    if (this.ob[23].room != this.cp)
                        this.szActionDescription += "You don't see it here.\n";
                    else
                    {
                        this.cp = 12;
                        this.szActionDescription += "Ok\n";
                    }
                    break;

                case NounType.SHAF:
                    // The shaft (6) starts in room 3 and leads down to room 4.
                    if (this.ob[6].room != this.cp)
                        this.szActionDescription += "You don't see it here.\n";
                    else
                    {
                        this.cp = 4;
                        this.szActionDescription += "Ok\n";
                    }
                    break;

                case NounType.TRAN:
                case NounType.TUBE:
                    // The transport tube (10) starts in room 6 and leads to room 5.
                    if (this.ob[10].room != this.cp)
                        this.szActionDescription += "You don't see it here.\n";
                    else
                    {
                        this.cp = 5;
                        this.szActionDescription += "Ok\n";
                    }
                    break;

                default:
                    // Echoes the noun as typed, including any further words.
                    this.szActionDescription += "You can't go to a " + noun_str + ".\n";
                    break;
            }
        }

        /// <summary>
        /// Turns a noun into an item number. Among items that share a noun, it picks the one at the
        /// given location: verb_take passes the current room and verb_drop passes 18, the carried
        /// marker. When no variant is there, the last alternative is returned anyway and the
        /// caller's location check then fails. Nouns with no item give 0, the placeholder entry.
        /// </summary>
        private int MapNounToObject(NounType noun, int room)
        {
            int nr = 0;
            switch (noun)
            {
                case NounType.WIZA: nr = 1; break;				/* Wizard */
                // CASTLE names the rubble once it lies here, and the standing castle (2)
                // otherwise.
                case NounType.CAST: nr = (this.ob[3].room == room) ? 3 : 2; break;	/* Castle, Rubble, Keystone */
                case NounType.RUBB: nr = 3; break;				/* Castle, Rubble */
                case NounType.FORG:
                // The working furnace (5) is chosen when present, else the ancient one (4).
                case NounType.FURN: nr = ((this.ob[5].room == room) ? 5 : 4); break;	/* Forge, Furnace */
                case NounType.SHAF: nr = 6; break;				/* Shaft, Hole */
                case NounType.WALL: nr = 7; break;				/* Wall */
                case NounType.PANE: nr = 8; break;				/* Panel, Touch-sensor */
                case NounType.ALIE:								/* Alien */
                    // The order is armed (9), impaled (11), attacking (12), and otherwise dead
                    // (13).
                    if (this.ob[9].room == room)
                        nr = 9;
                    else
                        if (this.ob[11].room == room)
                        nr = 11;
                    else
                        if (this.ob[12].room == room)
                        nr = 12;
                    else
                        nr = 13;
                    break;
                case NounType.TRAN:								/* Transport */
                case NounType.TUBE: nr = 10; break;				/* Tube, Transport */
                case NounType.PORT:								/* Portal */
                    // The order is the Master's portal (22), the portal in room 8 (18), else the
                    // one in room 7 (14).
                    if (this.ob[22].room == room)
                        nr = 22;
                    else
                    if (this.ob[18].room == room)
                        nr = 18;
                    else
                        nr = 14;
                    break;
                case NounType.HATC: nr = 15; break;		/* Hatch, Floor */
                case NounType.STAT: nr = 16; break;		/* Statue */
                case NounType.MAST:								/* Master */
                    // MASTER names the statue where it stands and the Master's face elsewhere.
                    if (this.ob[16].room == room)
                        nr = 16;
                    else
                        nr = 21;
                    break;
                case NounType.RUBY:								/* Ruby,  EYE */
                case NounType.EYE: nr = 17; break;	/* Ruby,  "Statue's single ruby eye" */
                case NounType.PROT:								/* Protector, Circuit protector */
                    if (this.ob[20].room == room)
                        nr = 20;
                    else
                        nr = 19;
                    break;
                case NounType.FACE: nr = 21; break;	/* Face,  "You see the glowing face of the Master" */
                case NounType.FIEL: nr = 23; break;	/* Field, "Highly charged force field" */
                case NounType.VIEW:
                case NounType.SCRE: nr = 24; break;	/* Viewscreen */
                case NounType.ROWS:								/* Computers, "Rows and rows of computers" */
                case NounType.COMP: nr = 25; break;	/* Computers */
                case NounType.EART: nr = 26; break;	/* Earth */
                case NounType.GOLD:								/* Gold, Nugget */
                case NounType.NUGG: nr = 27; break;	/* Gold, Nugget */

                case NounType.ROD:			/* Rod */
                    // Example: holding the pointed rod, "drop rod" with location 18 picks 29; with
                    // only the iron rod held it picks 28.
                    if (this.ob[29].room == room)
                        nr = 29;	// Pointed Rod
                    else
                        nr = 28;    // Iron Rod
                    break;

                case NounType.BEAM:								/* Rifle, Beam */
                case NounType.RIFL: nr = 30; break;	/* Beam Rifle */

                case NounType.HELM:								/* Helmet */
                    if (this.ob[46].room == room)
                        nr = 46;	/* Empty Alien Helmet */
                    else
                        nr = 31;
                    break;	/* HELMET */

                case NounType.FRAM: nr = 32; break;	/* Frame */

                case NounType.MUSI: nr = 33; break;	/* Sheet Music */

                case NounType.SUIT:								/* Suit */
                    // SUIT and SPAC (below) both pick the normal suit (36) when it is at the
                    // location, else the adamantine suit (34).
                    if (this.ob[36].room == room)
                        nr = 36;
                    else
                        nr = 34;
                    break;

                case NounType.ADAM: nr = 34; break;	/* Adamantine suit */
                case NounType.NORM: nr = 36; break;	/* Normal suit */
                case NounType.GLAS:								/* Lights, Glasses */
                    // The order is the purple glasses (38), the empty frame (32), then the
                    // wizard's glasses (47), so GLASSES can also name the bare frame.
                    if (this.ob[38].room == room)
                        nr = 38;	/* Dark Purple Glasses */
                    else
                        if (this.ob[32].room == room)
                        nr = 32;	/* Empty glasses frame */
                    else
                        nr = 47;
                    break;	/* The evil wizards's glasses */

                case NounType.LIGH:								/* Lights */
                    // The unlit light (44) is chosen when at the location, else the lit one (40).
                    if (this.ob[44].room == room)
                        nr = 44;	/* Strange unlit light */
                    else
                        nr = 40;
                    break;	/* Strange lit light */

                case NounType.ASH:
                case NounType.ASHE: nr = 41; break;	/* Ashe */

                case NounType.LENS:								/* Lenses */
                    // The purple lenses (42) are chosen when at the location, else the concave
                    // lenses (48).
                    if (this.ob[42].room == room)
                        nr = 42;
                    else
                        nr = 48;
                    break;

                case NounType.SPAC: 			/* Space suit */
                    if (this.ob[36].room == room)
                        nr = 36;
                    else
                        nr = 34;
                    break;

                case NounType.WOOD: 			/* Wood, Log */
                case NounType.LOG:
                    nr = 45;
                    break;

                case NounType.CYLI: 			/* Cylinder */
                    nr = 43;
                    break;

                case NounType.STON: 			/* Stone */
                    // STONE maps to the statue here; verb_pull handles the keystone by checking
                    // the castle (2) without this lookup.
                    nr = 16;
                    break;

                default: nr = 0; break; /* Nothing */
            }

            return nr;
        }

        /// <summary>
        /// Takes the lenses out of one held item per call, trying in order: the wizard's glasses
        /// (47), which become the frame (32) plus the concave lenses (48); the alien helmet (31),
        /// which becomes the empty helmet (46) plus the purple lenses (42); and the purple glasses
        /// (38), which go back to frame and purple lenses with worn flag 39 cleared. verb_make
        /// joins a held frame and the purple lenses into wearable glasses.
        /// </summary>
        private void RemoveLenses()
        {
            if (this.ob[47].room == 18 /*IN_INVENTORY*/)
            {
                this.szActionDescription += "You remove the " + this.ob[48].name + " from " + this.ob[47].name + ".\n";
                this.ob[47].room = 0;
                this.ob[32].room = 18 /*IN_INVENTORY*/;
                this.ob[48].room = 18 /*IN_INVENTORY*/;
            }
            else if (this.ob[31].room == 18 /*IN_INVENTORY*/)
            {
                this.szActionDescription += "You remove the " + this.ob[42].name + " from the " + this.ob[31].name + ".\n";
                this.ob[31].room = 0;
                this.ob[46].room = 18 /*IN_INVENTORY*/;
                this.ob[42].room = 18 /*IN_INVENTORY*/;
            }
            else if (this.ob[38].room == 18 /*IN_INVENTORY*/)
            {
                this.szActionDescription += "You remove the " + this.ob[42].name + " from the " + this.ob[38].name + ",\nthough I can't imagine why." + "\n";
                this.ob[38].room = 0;
                this.ob[39].room = 0;	/* Remove the 'Wearing...' */
                this.ob[42].room = 18 /*IN_INVENTORY*/;
                this.ob[32].room = 18 /*IN_INVENTORY*/;
            }
            else
                this.szActionDescription += "You aren't holding anything with lenses in it.\n";
        }

        /// <summary>
        /// Picks up an item. It rejects directions, missing nouns and nouns outside the takeable
        /// ranges, enforces the carry limit, then moves the matching item from this room to 18.
        /// </summary>
        private void verb_take(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            // NORT to UP here; DOWN gets its own reply below.
            if (noun >= NounType.NORT && noun <= NounType.UP)
            {
                this.szActionDescription += "I don't get it.\n";
                return;
            }

            if (noun == NounType.DOWN)
            {
                this.szActionDescription += "... and boogie!\n";
                return;
            }

            if (noun == NounType.INVE)
            {
                this.verb_inventory();
                return;
            }

            // TAKE LENSES with no loose lenses here means taking lenses out of something held. In
            // room 4 the reply refers to the lens seen overhead there, and nothing changes.
            if (noun == NounType.LENS && this.ob[48].room != this.cp && this.ob[42].room != this.cp)
            {
                if (this.cp == 4)
                    this.szActionDescription += "The lens is too high up for you to reach.\n";
                else
                    this.RemoveLenses();
                return;
            }

            // Takeable nouns are GOLD to CHAR (34 to 51) and WOOD to CYLI (61 to 63); the notes,
            // BUTT, SPAC and STON fall outside. Inside the range the item still has to be in this
            // room.
            if (noun < NounType.GOLD ||
                (noun > NounType.CHAR && noun < NounType.WOOD) ||
                noun > NounType.CYLI)
            {
                /* Not SIGN, GAME, or MAIN */
                this.szActionDescription += "It's beyond your power to do that.\n";
                return;
            }

            // Worn flags 35, 37 and 39 are not counted. The check allows a take at 6 held items
            // and refuses at 7, so at most 7 can be held after a take. Example: 6 held gives count
            // 6, which is not > 6, so the take succeeds.
            int count_inventory = 0;
            for (int loop = 1; loop < this.ob.Length; loop++)
                if (this.ob[loop].room == 18 /*IN_INVENTORY*/ && loop != 35 && loop != 37 && loop != 39)
                    count_inventory++;

            if (count_inventory > 6)
            {
                this.szActionDescription += "You are currently holding too much. Try: TAKE INVENTORY\n";
                return;
            }

            // Variants are chosen by what lies in this room, so "take rod" picks the pointed rod
            // only if it is here.
            int ObjToUse = this.MapNounToObject(noun, this.cp);

            if (this.ob[ObjToUse].room != this.cp)
            {
                this.szActionDescription += "You don't see it here." + "\n";
                return;
            }
            else
                this.szActionDescription += "Ok" + "\n";
            this.ob[ObjToUse].room = 18 /*IN_INVENTORY*/;
        }

        /// <summary>
        /// Lists every item at 18, including worn flags, which appear right after their item as
        /// "Which you're wearing". Lines wrap at 77 characters as in show_room.
        /// </summary>
        private void verb_inventory()
        {
            this.szActionDescription += "You are currently holding the following:\n";
            bool nothing = true;
            int lineLength = 0;
            for (int i = 0; i < this.ob.Length; i++)
                if (this.ob[i].room == 18 /*IN_INVENTORY*/)
                {
                    nothing = false;
                    if ((this.ob[i].name.Length + lineLength) > 77)
                    {
                        this.szActionDescription += "\n";
                        lineLength = 0;
                    }

                    this.szActionDescription += this.ob[i].name + ".  ";
                    lineLength += this.ob[i].name.Length + 3;
                }
            if (nothing)
                this.szActionDescription += "Nothing at all";

            this.szActionDescription += "\n";
        }

        /// <summary>
        /// Puts a held item into the current room. It is also reached from PUT, P, GIVE and as the
        /// fallback of verb_throw, and with no noun it asks what.
        /// </summary>
        private void verb_drop(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }
            else
                if (noun >= NounType.NORT && noun <= NounType.UP)
            {
                this.szActionDescription += "I don't get it.\n";
                return;
            }

            if (noun == NounType.DOWN)
            {
                // Compares the whole typed verb, so only "put" gets the first reply; "drop", "p"
                // and "give" get the second.
                if (verb_str.ToUpper() == "PUT")
                    this.szActionDescription += "You're ugly and your mother dresses you funny.\n";
                else
                    this.szActionDescription += "You flatten yourself against the ground, then get back up, embarrassed.\n";
                return;
            }

            // LENSES when neither lens item is held is treated as removing lenses from a held
            // item.
            if (
                noun == NounType.LENS
                &&
                this.ob[48].room != 18 /*IN_INVENTORY*/
                &&
                this.ob[42].room != 18 /*IN_INVENTORY*/)
            {
                this.RemoveLenses();
                return;
            }

            // Passing 18 makes variant nouns pick the held version.
            int ObjToUse = this.MapNounToObject(noun, 18 /*IN_INVENTORY*/);

            if (this.ob[ObjToUse].room != 18 /*IN_INVENTORY*/)
            {
                this.szActionDescription += "You aren't holding it." + "\n";
                return;
            }
            else
                this.szActionDescription += "Ok" + "\n";
            this.ob[ObjToUse].room = this.cp;

            // Dropping a suit or the purple glasses also clears its worn flag, so nothing stays
            // worn once it leaves the player. Only one branch of this chain runs.
            if (ObjToUse == 34)		/* Dropping adamantine suit */
                this.ob[35].room = 0;	/* Remove the 'Wearing...' */
            else
                if (ObjToUse == 36)		/* Dropping normal suit */
                this.ob[37].room = 0;	/* Remove the 'Wearing...' */
            else
                    if (ObjToUse == 38)		/* Dropping lights */
                this.ob[39].room = 0;	/* Remove the 'Wearing...' */
            else
                        if (ObjToUse == 27			/* Dropping the nugget */
                  &&
                  this.ob[1].room == this.cp		/* With the wizard in the same room */
                 )
            {
                // The nugget and the wizard both leave play, and the wizard's glasses (47) appear
                // in this room. Dropped anywhere without the wizard, the nugget just stays on the
                // floor.
                this.szActionDescription += "The wizard says \"Thanks,\" picks up the gold nugget, stretches his arms up and\nout to make his body look like a Y, scintillates brilliant yellow, and flies\noff into the distance.  Unfortunately, his glasses fell off on the way up.\n";
                this.ob[27].room = 0;	/* Gold nugget */
                this.ob[1].room = 0;	/* Evil wizard is gone */
                this.ob[47].room = this.cp;		/* His glasses appear */
            }
        }

        /// <summary>
        /// Describes one noun, and some looks place items: searching the rubble reveals the forge,
        /// and examining the dead alien reveals the helmet and music. In the dark it refuses
        /// everything, and with no noun it reports nothing special.
        /// </summary>
        private void verb_look(NounType noun)
        {
            if (this.dark)
            {
                this.szActionDescription += "You can't see anything in the dark." + "\n";
                return;
            }

            switch (noun)
            {
                case NounType.UP:
                    // Rooms 1 to 3 are outdoors; room 4 is the shaft bottom, where the lens
                    // overhead can be seen.
                    if (this.cp < 4)
                        this.szActionDescription += "In the dusky twilight, you see a star-like point of light in the sky directly\noverhead." + "\n";
                    else
                        if (this.cp == 4)
                        this.szActionDescription += "Nearly thirty feet above, you see a large, clear lens pointing at the star." + "\n";
                    else
                        this.szActionDescription += "You see nothing special." + "\n";
                    break;

                case NounType.DOWN:
                    // From the ledge (12) the computers below are visible.
                    if (this.cp == 12)
                        this.szActionDescription += "You see " + this.ob[25].name + ".\n";
                    else
                        this.szActionDescription += "You see nothing special." + "\n";
                    break;
                case NounType.CAST:
                    if (this.ob[2].room == this.cp)
                        this.szActionDescription += "A stone is loose.\n";
                    else
                        this.szActionDescription += "You see nothing special." + "\n";
                    break;
                case NounType.RUBB:
                    // The ancient forge (4) appears in room 3 while neither furnace is in play;
                    // once one is, searching only reports the view.
                    if (this.cp == 3 && this.ob[4].room == 0 && this.ob[5].room == 0)
                    {
                        this.szActionDescription += "You found something.\n";
                        this.ob[4].room = this.cp;	/* Forge */
                    }
                    else
                        if (this.ob[3].room == this.cp)
                        this.szActionDescription += "You can only see one corner of it all from here.\n";
                    else
                        this.szActionDescription += "You see nothing special." + "\n";
                    break;
                case NounType.FORG:									/* Forge, Furnace */
                case NounType.FURN:
                    if (this.ob[4].room == this.cp || this.ob[5].room == this.cp)
                        this.szActionDescription += "There's a lever on its side." + "\n";
                    else
                        this.szActionDescription += "You don't see it here." + "\n";
                    break;
                case NounType.RUBY:									/* Ruby,  EYE */
                case NounType.EYE:
                    if (this.ob[17].room == this.cp)
                        this.szActionDescription += "The ruby is circular." + "\n";
                    else
                        this.szActionDescription += "You don't see it here." + "\n";
                    break;
                case NounType.ALIE:									/* Alien */
                    // The helmet (31) and sheet music (33) appear beside the dead alien (13) when
                    // the helmet's room is 0.
                    if (this.ob[13].room == this.cp && this.ob[31].room == 0)	/* examine alien */
                    {
                        this.szActionDescription += "You found something." + "\n";
                        this.ob[31].room = this.ob[33].room = this.cp;
                    }
                    else
                        if (this.ob[11].room == this.cp || this.ob[13].room == this.cp || this.ob[9].room == this.cp || this.ob[12].room == this.cp)
                        this.szActionDescription += "It looks like every other space alien you've ever seen." + "\n";
                    else
                        this.szActionDescription += "You don't see one here." + "\n";
                    break;
                case NounType.STAT:
                case NounType.MAST:
                    if (this.ob[16].room == this.cp)
                        this.szActionDescription += "There's a sign at the bottom.\n";
                    else
                        this.szActionDescription += "You see nothing special." + "\n";
                    break;
                case NounType.VIEW:
                case NounType.SCRE:	/* View,  "Viewscreen */
                    // Reports turnsRemaining as the fleet's arrival time.
                    if (this.ob[24].room == this.cp)
                        this.szActionDescription += "An alien fleet is approaching Earth.  It will arrive in " + this.turnsRemaining + " centons.\n";
                    else
                        this.szActionDescription += "You don't see it here." + "\n";
                    break;
                case NounType.SUIT:
                case NounType.ADAM:
                case NounType.NORM:
                case NounType.SPAC:
                    // Replies for any suit noun without checking where a suit is.
                    this.szActionDescription += "There's a button on it.\n";
                    break;
                case NounType.LENS:
                    // Held purple lenses come first; otherwise the concave lenses (48) must be
                    // held.
                    if (this.ob[42].room == 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "Through them, the room looks dark, but your body glows!\n";
                    else
                        if (this.ob[48].room != 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "You aren't holding them.\n";
                    else
                        this.szActionDescription += "They're about -5 diopters, that's all.\n";
                    break;
                case NounType.HELM:
                    // The description needs the helmet (31) here or held, and the empty helmet
                    // (46) out of play.
                    if (this.ob[46].room == 0 && (this.ob[31].room == this.cp || this.ob[31].room == 18 /*IN_INVENTORY*/))
                        this.szActionDescription += "It's designed for a head about half your size with eyes set eight inches apart.\nYou can tell this because of the dark purple lenses over the eye holes.\n";
                    else
                        this.szActionDescription += "You see nothing special." + "\n";
                    break;
                case NounType.CYLI:
                    if (this.ob[43].room != this.cp && this.ob[43].room != 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "You don't see it here." + "\n";
                    else
                        this.szActionDescription += "There's writing on it.\n";
                    break;
                case NounType.MUSI:
                    if (this.ob[33].room != this.cp && this.ob[33].room != 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "You don't see it here." + "\n";
                    else
                        this.szActionDescription += "Unsurprisingly, there are musical notes written on it.\n";
                    break;
                case NounType.GLAS:
                    if (this.ob[38].room == 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "Through them, the room looks dark, but your body glows!\n";
                    else
                        if (this.ob[47].room != 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "You aren't holding them.\n";
                    else
                        this.szActionDescription += "Yuck!  That wizard must have been incredibly myopic.\n";
                    break;
                default:
                    this.szActionDescription += "You see nothing special." + "\n"; break;
            }
        }

        /// <summary>
        /// Gives one of three hints: maintenance already set, standing in the computer room (13),
        /// or anywhere else.
        /// </summary>
        private void verb_help()
        {
            if (this.maintenance)
                this.szActionDescription += "You're almost there.  What do you need MY help for?" + "\n";
            else
                if (this.cp == 13)
                this.szActionDescription += "The computer'd be more agreeable if it thought you were here to fix it!" + "\n";
            else
                this.szActionDescription += "I know the noun \"MAINTENANCE\"." + "\n";
            return;
        }

        /// <summary>
        /// When reached through do_command, show_room runs next and takes a turn off; adding one
        /// first leaves the count unchanged by the save. A count of 0 is left alone, as show_room
        /// does not decrement it.
        /// </summary>
        internal void verb_save()
        {
            if (this.turnsRemaining > 0)
                this.turnsRemaining++;	/* Give the player back his turn */

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".sav";
            dlg.Filter = "Save files (.sav)|*.sav";

            bool? result = dlg.ShowDialog();
            // Cancelling the dialog gives false and saves nothing.
            if (result.HasValue && result == true)
            {
                string filename = dlg.FileName;

                System.IO.StreamWriter write_fd;
                try
                {
                    // Any exception while creating the writer is reported in the log and the save
                    // is abandoned.
                    write_fd = new System.IO.StreamWriter(filename);
                }
                catch (Exception ex)
                {
                    this.szActionDescription += "Error creating file \"" + filename + "\":\n" + ex.Message + "\n";
                    return;
                }


                // File layout, one value per line: the 49 item rooms in index order, the three
                // exits that change in play, the current room, dark, maintenance, turnsRemaining
                // and previousNote as a number, 57 lines in all. verb_load reads them back in
                // exactly this order, so both must change together.
                try
                {
                    /* SAVING ROOM NUMBERS OF OBJECTS */
                    for (int loop = 0; loop < ob.Length; loop++)
                        write_fd.WriteLine(this.ob[loop].room);

                    // The handlers' exit writes reach these three: room 8 east (shooting the sooty
                    // protector), room 7 north (the tune) and room 8 down (turning the ruby).
                    write_fd.WriteLine (this.p[8].exit[2]);	/* east end of hallway: east exit */
                    write_fd.WriteLine (this.p[7].exit[0]);	/* reception station: north exit */
                    write_fd.WriteLine (this.p[8].exit[5]);	/* east end of hallway: down exit */

                    write_fd.WriteLine (this.cp);		/* current room */

                    // Booleans are written as True or False, which bool.Parse in verb_load
                    // accepts.
                    write_fd.WriteLine (this.dark);		/* Dark condition */
                    write_fd.WriteLine (this.maintenance);		/* Maintenance mode */
                    write_fd.WriteLine (this.turnsRemaining);		/* Turns until alien fleet arrives */

                    write_fd.WriteLine ((int)this.previousNote);		/* Previously sung note */
                    write_fd.Flush();
                    write_fd.Close();
                }
                catch (Exception ex)
                {
                    // The inner try releases the file handle even when Close fails again.
                    this.szActionDescription += "Error writing file \"" + filename + "\":\n" + ex.Message + "\n";
                    // Closing flushes again and can fail the same way, but it still releases the file.
                    try { write_fd.Close(); } catch (System.IO.IOException) { }
                }
            }
        }

        /// <summary>
        /// Loads from outside the command loop. After a successful load into an ended game, it
        /// shows the text box again, focuses it and calls owner.EnableSaveGameMenuItem(true).
        /// show_room then runs, and while the box is visible that counts as a turn, with alien
        /// shots.
        /// </summary>
        internal void LoadGame()
        {
            if (this.verb_load() && textBox1.Visibility != System.Windows.Visibility.Visible)
            {
                textBox1.Visibility = System.Windows.Visibility.Visible;
                textBox1.Focus();
                if (owner != null)
                    owner.EnableSaveGameMenuItem(true);
            }

            this.show_room();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Returns true only when every value was read. Cancelling returns false and changes
        /// nothing, and an open failure is logged and changes nothing. A read or parse failure
        /// part-way leaves the values read so far in place and ends the game through
        /// adventure_over.
        /// </summary>
        private bool verb_load()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".sav";
            dlg.Filter = "Save files (.sav)|*.sav";

            bool? result = dlg.ShowDialog();
            if (result.HasValue && result == true)
            {
                string filename = dlg.FileName;

                System.IO.StreamReader read_fd;
                try
                {
                    read_fd = new System.IO.StreamReader(filename);
                }
                catch (Exception ex)
                {
                    this.szActionDescription += "Could not open \"" + filename + "\":\n" + ex.Message + "\n";
                    return false;
                }

                try
                {
                    /* LOADING ROOM NUMBERS OF OBJECTS */
                    string buffer;
                    for (int loop = 0; loop < ob.Length; loop++)
                    {
                        buffer = read_fd.ReadLine();
                        // Reading past the end gives null, and int.Parse then throws, so a short
                        // file lands in the catch below.
                        this.ob[loop].room = int.Parse(buffer);
                    }

                    buffer = read_fd.ReadLine();
                    // Each stored exit goes back to the room slot it was written from.
                    this.p[8].exit[2] = int.Parse(buffer);		/* east end of hallway: east exit */

                    buffer = read_fd.ReadLine();
                    this.p[7].exit[0] = int.Parse(buffer);		/* reception station: north exit */

                    buffer = read_fd.ReadLine();
                    this.p[8].exit[5] = int.Parse(buffer);		/* east end of hallway: down exit */

                    buffer = read_fd.ReadLine();
                    this.cp = int.Parse(buffer);		/* Current room */

                    buffer = read_fd.ReadLine();
                    this.dark = bool.Parse(buffer);		/* Dark condition */

                    buffer = read_fd.ReadLine();
                    this.maintenance = bool.Parse(buffer);     		/* Maintenance mode */

                    buffer = read_fd.ReadLine();
                    this.turnsRemaining = int.Parse(buffer);		/* Turns to the fleet */

                    buffer = read_fd.ReadLine();
                    // The stored number is cast straight back to NounType.
                    this.previousNote = (NounType)int.Parse(buffer);		/* Previously sung note */
                    read_fd.Close();
                }
                catch (Exception ex)
                {
                    read_fd.Close();
                    this.szActionDescription += "Error reading \"" + filename + "\":\n" + ex.Message + "\n";
                    this.adventure_over();
                    return false;
                }


                // When reached through the LOAD command, do_command's show_room then counts one
                // turn against the loaded total; unlike verb_save, no turn is added back first.
                return true;
            }

            return false;
        }
        private void verb_score()
        {
            this.szActionDescription += "There's no score in this game. Either save future Earth and yourself or...\n";
        }

        /// <summary>
        /// Only the dirt hill (1) can be dug. While the wizard (1) is in play and the nugget (27)
        /// has a nonzero room, nothing is found; at the start the nugget's room is 0, so the first
        /// dig places it in room 1. Anywhere else DIG acts like searching the rubble, which in room
        /// 3 can reveal the forge.
        /// </summary>
        private void verb_dig()
        {
            if (this.cp == 1)	/* Dirt hill */
            {
                if (this.ob[1].room != 0 && this.ob[27].room != 0)
                    this.szActionDescription += "You found nothing." + "\n";
                else
                {
                    this.szActionDescription += "You found something." + "\n";
                    this.ob[27].room = this.cp;	/* Gold nugget */
                }
            }
            else
                this.verb_look(NounType.RUBB);
        }

        /// <summary>
        /// FIRE only points the player to SHOOT and never uses the rifle.
        /// </summary>
        private void verb_fire(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun != NounType.BEAM && noun != NounType.RIFL)
                this.szActionDescription += "It's beyond your power to do that.\n";
            else
                this.szActionDescription += "Try: SHOOT something.\n";
        }

        /// <summary>
        /// Needs the rifle held. Burning the log (45) leaves ashes (41), shooting the sooty
        /// protector (20) opens the way east, and the attacking alien (12) can be killed; the other
        /// aliens are spared.
        /// </summary>
        private void verb_shoot(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (this.ob[30].room != 18 /*IN_INVENTORY*/)
            {
                this.szActionDescription += "With what?  Your index finger?\n";
                return;
            }

            if (noun == NounType.WOOD || noun == NounType.LOG)
            {
                if (this.ob[45].room != this.cp)
                    this.szActionDescription += "You don't see it here." + "\n";
                else
                {
                    this.szActionDescription += "It bursts into flames, and consumes itself." + "\n";
                    this.ob[45].room = 0;
                    this.ob[41].room = this.cp;
                }
            }
            else
                if (noun == NounType.PROT)
            {
                // The shiny protector (19) reflects the beam; ashes thrown at it in verb_throw
                // turn it into the sooty one (20) first.
                if (this.ob[19].room == this.cp)
                    this.szActionDescription += "The beam bounced off its shiny surface." + "\n";
                else
                    if (this.ob[20].room != this.cp)
                    this.szActionDescription += "You don't see it here." + "\n";
                else
                {
                    this.szActionDescription += "Good shot! The memory here was defaulted, and the portal disappeared." + "\n";
                    // The sooty protector only appears where the shiny one stood, in room 8, so
                    // this opens room 8's east exit to room 9 and removes the portal (18) there.
                    this.p[this.cp].exit[2] = 9;
                    this.ob[20].room = 0;
                    this.ob[18].room = 0;
                }
            }
            else
                if (noun != NounType.ALIE)
                this.szActionDescription += "The beam had absolutely no effect whatsoever." + "\n";
            else
                if (this.ob[12].room == this.cp)
            {
                // The attacking alien is replaced by the dead alien (13), which verb_look can then
                // search.
                this.szActionDescription += "Got him!  Boy, he was a terrible shot by comparison." + "\n";
                this.ob[12].room = 0;
                this.ob[13].room = this.cp;
            }
            else
                    if (this.ob[13].room == this.cp || this.ob[9].room == this.cp || this.ob[11].room == this.cp)
                this.szActionDescription += "You elect not to shoot this one.\n";
            else
                this.szActionDescription += "You don't see it here." + "\n";
        }
        /// <summary>
        /// THROW has special cases: the pointed rod at the armed alien, ashes at the shiny
        /// protector and the cylinder as a charge. Any other noun, and a rod or ashes without its
        /// target here, is handled as a drop.
        /// </summary>
        private void verb_throw(NounType noun)
        {
            if (noun == NounType.UP)
                this.szActionDescription += "Barf!" + "\n";
            else
                if (noun == NounType.ROD)
            {
                // Needs the armed alien (9) here and the pointed rod (29) held; otherwise "throw
                // rod" drops whichever rod is held.
                if (this.ob[9].room != this.cp || this.ob[29].room != 18 /*IN_INVENTORY*/)
                {
                    this.verb_drop(noun);
                }
                else
                {
                    // The armed alien becomes the impaled alien (11), the rod leaves play and the
                    // rifle falls into the room. This also removes the check in move_dir that
                    // blocks room 6's east exit.
                    this.szActionDescription += "Direct hit!" + "\n" + "He dropped his gun." + "\n";
                    this.ob[9].room = 0;
                    this.ob[29].room = 0;
                    this.ob[11].room = this.cp;
                    this.ob[30].room = this.cp;	/* Rifle */
                }
            }
            else
                    if (noun == NounType.ASH || noun == NounType.ASHE)
            {
                // With no shiny protector here, thrown ashes are simply dropped.
                if (this.ob[19].room != this.cp)
                    this.verb_drop(noun);
                else
                    if (this.ob[41].room != 18 /*IN_INVENTORY*/)
                    this.szActionDescription += "You aren't holding it." + "\n";
                else
                {
                    this.szActionDescription += "Ok" + "\n";
                    this.ob[19].room = 0;
                    this.ob[41].room = 0;
                    this.ob[20].room = this.cp;
                }
            }
            else
                        if (noun == NounType.CHAR || noun == NounType.CYLI)
            {
                // The cylinder is used up whether or not it hits anything.
                if (ob[43].room != 18 /*IN_INVENTORY*/)
                    this.szActionDescription += "You aren't holding it." + "\n";
                else
                {
                    this.ob[43].room = 0;
                    this.szActionDescription += "<<<BLAM>>>" + "\n";
                    if (this.ob[22].room != this.cp)	/* portal */
                        this.szActionDescription += "The cylinder went off in mid-air!" + "\n";
                    else
                    {
                        this.szActionDescription += "It hit the portal and went off!" + "\n";
                        // The Master's portal (22) is replaced by the force field (23), which
                        // verb_go can then enter to reach room 12.
                        this.ob[22].room = 0;
                        this.ob[23].room = this.cp;
                    }
                }
            }
            else
                this.verb_drop(noun);
        }

        /// <summary>
        /// Echoes the noun as typed. Saying MAINTENANCE in the computer room (13) sets maintenance
        /// once; any other word, or a repeat, only echoes.
        /// </summary>
        private void verb_say(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }
            else
                this.szActionDescription += "Okay, \"" + this.noun_str + "\"" + "\n";

            if (noun == NounType.MAIN && this.cp == 13 && !this.maintenance)
            {
                this.szActionDescription += "A mechanical voice intones, \"PERMANENCY DEACTIVATED.\"" + "\n";
                this.maintenance = true;
            }
        }

        /// <summary>
        /// Plays each note with Console.Beep, whose arguments are a frequency in hertz and a
        /// duration in milliseconds, and any other noun with the system error sound. Next to the
        /// portal of room 7 it also advances or resets the tune.
        /// </summary>
        private void verb_sing(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            this.szActionDescription += "♪ " + this.noun_str + " ♫" + "\n";

            switch (noun)
            {
                case NounType.RE:
                    System.Console.Beep(293, 500);
                    break;
                case NounType.MI:
                    System.Console.Beep(330, 500);
                    break;
                case NounType.DO:
                    // A DO right after a DO plays at 131 Hz, about half of 262, one octave lower.
                    System.Console.Beep(previousNote == NounType.DO ? 131 : 262, 500);
                    break;
                case NounType.SOL:
                    System.Console.Beep(196, 1500);
                    break;
                default:
                    System.Media.SystemSounds.Hand.Play();
                    break;
            }


            // The tune check runs only where the closed portal (14) stands. Each note is accepted
            // only after a given previous note: RE from the start, MI after RE, DO after MI or DO,
            // SOL after DO. Example: RE MI DO DO SOL, the sheet music's order, is accepted step by
            // step; as only the previous note is checked, RE MI DO SOL is accepted as well.
            if (this.ob[14].room == this.cp)
            {
                bool correct = false;
                switch (noun)
                {
                    case NounType.RE:
                        correct = previousNote == NounType.none;
                        break;
                    case NounType.MI:
                        correct = previousNote == NounType.RE;
                        break;
                    case NounType.DO:
                        correct = previousNote == NounType.MI || previousNote == NounType.DO;
                        break;
                    case NounType.SOL:
                        correct = previousNote == NounType.DO;
                        break;
                }

                // Any other noun leaves correct false and restarts the tune; the scolding appears
                // only when some progress was lost.
                if (!correct)
                {
                    if (previousNote != NounType.none)
                        this.szActionDescription += "Wrong order, dummy!\n";
                    this.previousNote = NounType.none;
                }
                else
                {
                    this.previousNote = noun;
                    if (noun == NounType.SOL)	/* The tune is complete */
                    {
                        this.szActionDescription += "The portal disappeared!" + "\n";
                        this.ob[14].room = 0;
                        // Opens room 7's north exit to the west end of the hallway (14).
                        this.p[7].exit[0] = 14;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores its noun and joins the frame (32) and the purple lenses (42), both held, into
        /// the purple glasses (38).
        /// </summary>
        private void verb_make()
        {
            if (this.ob[32].room != 18 /*IN_INVENTORY*/)
                this.szActionDescription += "You don't have a frame.\n";
            else
                if (this.ob[42].room != 18 /*IN_INVENTORY*/)
                this.szActionDescription += "You don't have the right kind of lenses.\n";
            else
            {
                this.szActionDescription += "Ok, you've made a pair of " + this.ob[38].name + ".\n";
                this.ob[32].room = 0;
                this.ob[42].room = 0;
                this.ob[38].room = 18 /*IN_INVENTORY*/;
            }
        }

        /// <summary>
        /// Swaps the held unlit light (44) for the lit one (40). "Already on" is reported while the
        /// lit light is anywhere in play, even on a floor.
        /// </summary>
        private void verb_light()
        {
            if (this.ob[40].room != 0)
                this.szActionDescription += "The light is already on." + "\n";
            else
                if (this.ob[44].room != 18 /*IN_INVENTORY*/)
                this.szActionDescription += "You don't have anything to turn on." + "\n";
            else
            {
                this.szActionDescription += "Ok" + "\n";
                this.ob[40].room = 18 /*IN_INVENTORY*/;
                this.ob[44].room = 0;
                // show_room counts the lit light only while the glasses are worn.
                if (this.ob[39].room != 18 /*IN_INVENTORY*/)
                    this.szActionDescription += "You can't see the light beam!" + "\n" + "But it does feel warm.\n";
            }
        }

        /// <summary>
        /// Reverses verb_light; "already off" is reported while the unlit light is anywhere in
        /// play.
        /// </summary>
        private void verb_unlight()
        {
            if (this.ob[44].room != 0)
                this.szActionDescription += "The light is already off." + "\n";
            else if (this.ob[40].room != 18 /*IN_INVENTORY*/)
                this.szActionDescription += "You don't have anything to turn off." + "\n";
            else
            {
                this.szActionDescription += "Ok" + "\n";
                this.ob[40].room = 0;
                this.ob[44].room = 18 /*IN_INVENTORY*/;
            }
        }

        /// <summary>
        /// Sets a worn flag for a held item. SUIT and SPACE are not listed, so in orbit they reach
        /// the default reply; before orbit input_command already refuses them.
        /// </summary>
        private void verb_wear(NounType noun)
        {
            switch (noun)
            {
                case NounType.none:
                    this.verb_what();
                    break;

                case NounType.ADAM:			// Space Suit
                    // Flag 35 at 18 means the adamantine suit is worn.
                    if (this.ob[35].room == 18 /*IN_INVENTORY*/)	/* If the player is already wearing the suit */
                        this.szActionDescription += "You already are." + "\n";
                    else
                        if (this.ob[34].room != 18 /*IN_INVENTORY*/)	/* If the player isn't holding the suit */
                        this.szActionDescription += "You aren't holding it." + "\n";
                    else
                    {
                        this.szActionDescription += "Ok" + "\n";
                        this.ob[35].room = 18 /*IN_INVENTORY*/;
                    }
                    break;

                case NounType.NORM:			// Space Suit
                    if (this.ob[37].room == 18 /*IN_INVENTORY*/)	/* If the player is already wearing the suit */
                        this.szActionDescription += "You already are." + "\n";
                    else
                        if (this.ob[36].room != 18 /*IN_INVENTORY*/)	/* If the player isn't holding the suit */
                        this.szActionDescription += "You aren't holding it." + "\n";
                    else
                    {
                        this.szActionDescription += "Ok" + "\n";
                        this.ob[37].room = 18 /*IN_INVENTORY*/;
                    }
                    break;

                case NounType.GLAS:
                    // Wearing needs the purple glasses (38); the wizard's glasses (47) are refused
                    // with a reason.
                    if (this.ob[39].room == 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "You already are." + "\n";
                    else
                        if (this.ob[38].room == 18 /*IN_INVENTORY*/)
                    {
                        this.szActionDescription += "Ok" + "\n";
                        this.ob[39].room = 18 /*IN_INVENTORY*/;
                    }
                    else
                            if (this.ob[47].room == 18/*IN_INVENTORY*/)
                        this.szActionDescription += "Why bother?  Everything'd just be all blurry." + "\n";
                    else
                        this.szActionDescription += "You aren't holding them.\n";
                    break;

                case NounType.HELM:			// Alien Helmet
                    // The helmet can be examined but never worn, and either helmet version counts
                    // as held.
                    if (this.ob[46].room != 18 /*IN_INVENTORY*/ && this.ob[31].room != 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "You aren't holding it." + "\n";
                    else
                        this.szActionDescription += "It's designed for a head about half your size." + "\n";
                    break;

                default:
                    this.szActionDescription += "You can't wear a " + this.noun_str + ".\n";
                    break;
            }
        }

        /// <summary>
        /// The lever is passed to verb_pull, the wall and panel kill, the computers end the ship
        /// scene once maintenance is set, and the suit button ends the game in orbit.
        /// </summary>
        private void verb_push(NounType noun)
        {
            switch (noun)
            {
                case NounType.none:
                    this.verb_what();
                    break;
                case NounType.LEVE:
                    this.verb_pull(noun);
                    break;
                case NounType.SHAF:
                    this.szActionDescription += "It's beyond your power to do that.\n";
                    break;
                case NounType.WALL:
                    if (this.ob[7].room != this.cp)
                        this.szActionDescription += "You don't see it here.\n";
                    else
                    {
                        this.szActionDescription += "You pushed it so hard that it short-circuited!\n";
                        this.szActionDescription += "You're fried to death by a zillion angry purple sparks!\n";
                        this.adventure_over();
                    }
                    break;
                case NounType.PANE:
                    if (this.ob[8].room != this.cp)
                        this.szActionDescription += "You don't see it here.\n";
                    else
                    {
                        this.szActionDescription += "You pushed it so hard that it short-circuited!\n";
                        this.szActionDescription += "You're fried to death by a zillion angry purple sparks!\n";
                        this.adventure_over();
                    }
                    break;
                case NounType.COMP:
                case NounType.ROWS:
                    if (this.ob[25].room != this.cp)
                        this.szActionDescription += "You don't see them here.\n";
                    else
                    {
                        this.szActionDescription += "Harrumph!\n";
                        if (this.maintenance)
                        {
                            // The player is moved to orbit (17) before the suit checks, so the
                            // checks below and the later show_room apply to that room.
                            this.cp = 17;		/* In space now */
                            this.szActionDescription += "The computers topple over like dominos! The ship disappears as the last\ncomputer bank falls." + "\n";
                            // The adamantine suit leaves play here, together with its worn flag.
                            if (this.ob[34].room == 18 /*IN_INVENTORY*/)
                            {
                                this.szActionDescription += "...and your " + this.ob[34].name + " goes with it!" + "\n";
                                this.ob[34].room = 0;	/* Adamantine suit disappears if player has */
                                this.ob[35].room = 0;	/* suit, too */
                            }
                            // Only a worn normal suit (flag 37 at 18) lets the player survive; the
                            // fleet message below is still appended after a death.
                            if (this.ob[37].room == 0)
                            {
                                this.szActionDescription += "You can't breathe in space!  You asphyxiate in under a minute, which is just as\nwell since you would have frozen to death otherwise." + "\n";
                                this.adventure_over();					/* You can't survive without a space suit */
                            }
                            this.szActionDescription += "The alien fleet arrives and, seeing that their flagship has probably deserted\nthem, heads back for home!" + "\n";
                            // With the count at 0, show_room's countdown no longer runs, so the
                            // fleet can no longer end the game.
                            this.turnsRemaining = 0;				/* Turn count. Now you can't return to save Earth */
                        }
                        else
                            this.szActionDescription += "They don't budge." + "\n"; /* Push rows and rows of computers */
                    }
                    break;
                case NounType.BUTT:										/* Fly back to Earth */
                    // Holding either suit gives access to the button; wearing it is not checked.
                    if (this.ob[34].room != 18/*IN_INVENTORY*/ && this.ob[36].room != 18/*IN_INVENTORY*/)
                        this.szActionDescription += "You're not holding anything with a button on it.\n";
                    else
                    {
                        this.szActionDescription += "Thrusters engage on the back of the suit.\n";
                        if (this.cp != 17)
                            this.szActionDescription += "They fling you around a bit, then shut down.\n";
                        else
                        {
                            // Winning also goes through adventure_over, the same end state as
                            // dying.
                            this.szActionDescription += "With a little skillful maneuvering, you safely reenter the Earth's atmosphere.\nA psychic voice whispers, \"You have done it. I must now return you to your\nown time.\"  Before you can respond, a brilliant green flash erupts from one of\nthe cities below you, envelops you instantly, and blacks you out.  When you\nregain consciousness, you are back in your own time on the site where you\nunearthed the glowing boulder in the first place." + "\n" + "\n" + "Congratulations! You've saved both future Earth and yourself.\n";
                            this.adventure_over();
                        }
                    }
                    break;
                default:
                    this.szActionDescription += "It's beyond your power to do that.\n";
                    break;
            }
        }

        /// <summary>
        /// Touching the glowing wall (7, room 4) moves the player to room 5, and touching the panel
        /// (8, room 5) moves them to room 4; any other noun does nothing.
        /// </summary>
        private void verb_touch(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }
            else
                if (noun != NounType.WALL && noun != NounType.PANE)
                this.szActionDescription += "Nothing happens." + "\n";
            else
                    if ((noun == NounType.WALL && this.ob[7].room != this.cp) || (noun == NounType.PANE && this.ob[8].room != this.cp))
                this.szActionDescription += "You don't see it here.\n";
            else
            {
                this.szActionDescription += "All of a sudden, you feel yourself transformed into coherent light.  You streak\nthrough Earth's atmosphere as though the 200 kilometers didn't exist, and\nrematerialize inside a cylindrical room.\n";
                if (noun == NounType.WALL)
                    this.cp = 5;
                else
                    this.cp = 4;
            }
        }

        private void verb_read(NounType noun)
        {
            switch (noun)
            {
                case NounType.none:
                    this.verb_what();
                    break;
                case NounType.MUSI:
            // The music must be here or held.
            if (this.ob[33].room != this.cp && this.ob[33].room != 18/*IN_INVENTORY*/)
                    this.szActionDescription += "You don't see it here." + "\n";
                    else
                    this.szActionDescription += "It has five notes on a Gregorian staff:" + "\n" + " RE  MI  DO  DO  SOL" + "\n";
                    break;
                case NounType.SIGN:
                    // The sign is read from the statue (16), so it can be read only where the
                    // statue stands.
                    if (this.ob[16].room != this.cp)
                    this.szActionDescription += "You don't see it here." + "\n";
                    else
                    this.szActionDescription += "It says, \"THE MASTER.\"" + "\n";
                    break;
                case NounType.CYLI:
            // The cylinder must be here or held; this break leaves the switch before the text
            // below.
            if (this.ob[43].room != this.cp && this.ob[43].room != 18/*IN_INVENTORY*/)
                    {
                    this.szActionDescription += "You don't see it here." + "\n";
                        break;
                    }
                    this.szActionDescription += "It says, \"THROWING CHARGE.\"" + "\n";
            break;	/* CHARGE, CYLINDER */

                    default: 
            this.szActionDescription += "There's nothing written on it.\n";
            break;

            }
        }

        /// <summary>
        /// Rubbing ashes goes through verb_throw, so it can soot the shiny protector exactly as
        /// throwing them would.
        /// </summary>
        private void verb_rub(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun != NounType.ASH && noun != NounType.ASHE)
                this.szActionDescription += "It's beyond your power to do that.\n";
            else
                this.verb_throw(noun);
        }

        /// <summary>
        /// Forges the iron rod (28) into the pointed rod (29) at the working furnace (5). The
        /// checks run in order: noun, furnace, rod already forged, rod held. On success the new
        /// inventory is listed.
        /// </summary>
        private void verb_forge(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun != NounType.ROD)
                this.szActionDescription += "It's beyond your power to do that.\n";
            else if (this.ob[5].room != this.cp)
                this.szActionDescription += "You don\'t see any heated forge here.\n";
            else
                if (this.ob[29].room == 18 /*IN_INVENTORY*/)
                this.szActionDescription += "The rod's forged about as far as it'll go.\n";
            else if (this.ob[28].room != 18 /*IN_INVENTORY*/)
                this.szActionDescription += "You don't have it.\n";
            else
            {
                this.ob[28].room = 0;
                this.ob[29].room = 18 /*IN_INVENTORY*/;
                this.szActionDescription += "Through the bright orange haze of the furnace's heat, you see the tip of the\nrod glow white-hot and incomprehensible energy-mechanisms dance around it. When\nyou remove it, it cools into a completely different shape.\n" + "\n";
                this.verb_inventory();
            }
        }
        /// <summary>
        /// The ruby kills, the keystone brings the castle down and the lever switches the furnace.
        /// </summary>
        private void verb_pull(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun == NounType.RUBY || noun == NounType.EYE)
            {
                if (this.ob[17].room != this.cp)
                    this.szActionDescription += "You don't see it here." + "\n";
                else
                {
                    // Pulling the ruby eye (17, on top of the statue) always kills; TURN on the
                    // same noun opens the hatch instead.
                    this.szActionDescription += "The Master didn't like that! A ton of platinum materializes above you and\nfalls, knocking you off and turning you into a bloody crepe.\n";
                    this.adventure_over();
                }
            }
            else
                if (noun == NounType.STON)
            {
                if (this.ob[2].room != this.cp)
                    this.szActionDescription += "You don't see it here." + "\n";
                else
                {
                    // The castle (2) is replaced by rubble (3) in this room, which verb_go can
                    // then enter. The wizard (1) starts in room 2, so pulling it before he has
                    // taken the nugget is fatal.
                    this.szActionDescription += "That was the keystone!  The castle crumbles." + "\n";
                    this.ob[2].room = 0;
                    this.ob[3].room = this.cp;
                    if (this.ob[1].room == this.cp)
                    {
                        this.szActionDescription += "That was the Wizard's favorite castle! He strikes you down with a magical\nthunder bolt!" + "\n";
                        this.adventure_over();
                    }
                }
            }
            else
            {
                if (noun != NounType.LEVE)
                    this.szActionDescription += "Nothing happens.\n";
                else
                        if (this.ob[4].room != this.cp && this.ob[5].room != this.cp)
                    this.szActionDescription += "You don't see it here.\n";
                else
                {
                    this.szActionDescription += "Fkwooosh." + "\n";
                    // Each pull swaps the ancient (4) and working (5) furnace in this room;
                    // verb_forge needs the working one.
                    if (this.ob[4].room == this.cp)
                    {
                        this.ob[4].room = 0;
                        this.ob[5].room = this.cp;
                    }
                    else
                    {
                        this.ob[5].room = 0;
                        this.ob[4].room = this.cp;
                    }
                }
            }
        }
        /// <summary>
        /// Turning the ruby eye (17) once removes the floor hatch (15) and opens room 8's down exit
        /// to the storage room (16); the hatch's room 0 marks it as already done.
        /// </summary>
        private void verb_turn(NounType noun)
        {
            if (noun == NounType.none)
                this.szActionDescription += "To everything there is a season..." + "\n";
            else
                if (noun != NounType.RUBY && noun != NounType.EYE)
                this.szActionDescription += "Nothing happens.\n";
            else
                if (this.ob[17].room != this.cp)
                this.szActionDescription += "You don't see it here.\n";
            else
                    if (this.ob[15].room == 0)	/* Hatch already opened */
                this.szActionDescription += "It's turned as far as it will go.\n";
            else
            {
                this.szActionDescription += "You hear a grrrrrsphydink from below." + "\n";	/* Turn hatch */
                this.ob[15].room = 0;
                this.p[8].exit[5] = 16;
            }
        }

        /// <summary>
        /// OPEN has no effect for any noun; portals are cleared through other verbs.
        /// </summary>
        private void verb_open()
        {
            this.szActionDescription += "It's beyond your power to do that.\n";
        }

        /// <summary>
        /// Clears a worn flag while the item stays held, and removing the normal suit in orbit
        /// kills. LENSES removes lenses as in RemoveLenses.
        /// </summary>
        private void verb_remove(NounType noun)
        {
            switch (noun)
            {
                case NounType.none:
                    this.verb_what();
                    break;
                case NounType.ADAM:
                    if (this.ob[35].room != 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "You aren't wearing it.\n";
                    else
                    {
                        this.szActionDescription += "Ok\n";
                        this.ob[35].room = 0;
                    }
                    break;
                case NounType.NORM:
                    if (this.ob[37].room != 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "You aren't wearing it.\n";
                    else
                    {
                        this.szActionDescription += "Ok\n";
                        this.ob[37].room = 0;
                        if (this.cp == 17)
                        {
                            this.szActionDescription += "You can't breathe in space!  You asphyxiate in under a minute, which is just as\nwell since you would have frozen to death otherwise." + "\n";
                            this.adventure_over();
                        }
                    }
                    break;
                case NounType.GLAS:
                    if (this.ob[39].room != 18 /*IN_INVENTORY*/)
                        this.szActionDescription += "You aren't wearing them.\n";
                    else
                    {
                        this.szActionDescription += "Ok\n";
                        this.ob[39].room = 0;
                    }
                    break;
                case NounType.LENS:
                    this.RemoveLenses();
                    break;
                default:
                    this.szActionDescription += "You can't remove a " + this.noun_str + ".\n";
                    break;
            }
        }

        /// <summary>
        /// Prints a fixed reply for both BREAK and STOP and changes no state.
        /// </summary>
        private void verb_break(NounType noun)
        {
            this.szActionDescription += "BREAK IN 250\nREADY\n>_\n";
        }

        /// <summary>
        /// Ends the game by hiding textBox1. show_room and DrawContents treat a hidden box as game
        /// over, and a hidden WPF element takes no keyboard input, so no further commands run until
        /// LoadGame shows it again.
        /// </summary>
        private void adventure_over()
        {
            this.textBox1.Visibility = System.Windows.Visibility.Hidden;
            if (owner != null)
                owner.EnableSaveGameMenuItem(false);
            this.szActionDescription += "\n\nThe adventure has ended.\n\n";
        }
    }
}
