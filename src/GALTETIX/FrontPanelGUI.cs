/*
 * Holds the front panel's menu state and turns key presses into text for its two 19-character
 * lines, which it draws through LCDCONTROL. Text set through _categoryText or _detailText resets
 * that line's scroll position and redraws at once. Two 500 ms timers then slide any longer text
 * along, and updateMutex keeps those timer threads and the key handlers from interleaving their
 * writes. The full menu is a list of MenuCategory entries, each holding MenuDetail entries whose
 * OK, plus and minus actions are delegates. A SCROLLMENU temporarily takes over both lines to
 * offer a list of options and hands the choice to a result callback. A separate flat list of
 * MinDetailMenuItem entries, with chapter marks, is paged by the four corner keys, where holding
 * the lower right key starts a firmware update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using System.Threading;
using GALTETIX.DEBUG;
using System.Net.Sockets;
using GALTETIX;

namespace GALTETIX
{
    /// <summary>
    /// The menu state lives in instance fields. Callers drive it through the button methods and the
    /// add/remove methods, and must call Start once the categories are in place.
    /// </summary>
    class FrontPanelGUI
    {
        /// <summary>
        /// Checked by the constructor to keep a single instance.
        /// </summary>
        static private bool _initialized = false;

        /// <summary>
        /// Each line has its own scroll timer, so a long top line and a long bottom line advance
        /// independently.
        /// </summary>
        private System.Timers.Timer _autoScrollTimer1 = new System.Timers.Timer();
        private System.Timers.Timer _autoScrollTimer2 = new System.Timers.Timer();

        /// <summary>
        /// The text shown on the top line, its cached length, the index of its first visible
        /// character and a direction flag; the setters reset all four together.
        /// </summary>
        private string line1Text = "";
        private int line1Length = 0;
        private int line1Position = 0;
        private bool line1Forward = true;

        private string line2Text = "";
        private int line2Length = 0;
        private int line2Position = 0;
        private bool line2Forward = true;

        /// <summary>
        /// Taken by updateDisplay, so a timer tick and a key handler cannot both be writing the two
        /// lines at the same moment.
        /// </summary>
        internal Mutex updateMutex = new Mutex();

        /// <summary>
        /// Sent with every redraw as the six LED states, in the order setLEDs expects: arrow pad,
        /// then F1 to F5.
        /// </summary>
        private bool LED_Keypad_On = false;
        private bool LED_F1_On = false;
        private bool LED_F2_On = false;
        private bool LED_F3_On = false;
        private bool LED_F4_On = false;
        private bool LED_F5_On = false;

        #region Full Menu Fields:
        /// <summary>
        /// Indexes into _Categories and into that category's details; they address the entry
        /// currently shown.
        /// </summary>
        public int currentCategory = 0;
        public int currentDetail = 0;

        /// <summary>
        /// Order in this list is the order the left and right buttons step through.
        /// </summary>
        internal List<MenuCategory> _Categories = new List<MenuCategory>(); //all the menu items appear in this list.
        /// <summary>
        /// The location saved by memorizeLocation and restored by recallLocation.
        /// </summary>
        private int lastCategory = 0;
        private int lastDetail = 0;

        /// <summary>
        /// Set by setBusy. While true, the scroll timers stay off and the category methods skip
        /// their redraw, so the Busy text stays on screen.
        /// </summary>
        private bool isBusy = false;
        #endregion

        #region Minimum Detail Menu Fields:
        /// <summary>
        /// The upper left and upper right keys page through this list in order, wrapping at both
        /// ends.
        /// </summary>
        private List<MinDetailMenuItem> minDetailMenuItems = new List<MinDetailMenuItem>(); //this List stores all of the Minimum Detail Menu items (without categories and details)
        /// <summary>
        /// Index of the item shown. It can be briefly -1 or Count while the next/prev methods wrap
        /// around.
        /// </summary>
        private int minDetailMenuIndex = 0;
        private System.Timers.Timer buttonHoldTimer_2200 = new System.Timers.Timer();
        /// <summary>
        /// Keyed by item reference, since MinDetailMenuItem does not override Equals.
        /// </summary>
        private Dictionary<MinDetailMenuItem, bool> chapters = new Dictionary<MinDetailMenuItem,bool>(); //this Dictionary defines whether or not a MinDetailMenuItem is a chapter skip() point or not (for Lower Left key cycling).
        /// <summary>
        /// Set by the 5000 ms hold timer's handler and read on key release to decide whether to run
        /// the update.
        /// </summary>
        private bool buttonHoldTimer_2200_elapsed = false; //this bool tells us whether or not the hold timer on the 2200 button has elapsed.
        #endregion

        #region ScrollMenu Fields:

        /// <summary>
        /// The active scroll menu. It is replaced on each startScrollMenuMode and is read after
        /// stopScrollMenuMode, so it outlives the mode.
        /// </summary>
        private SCROLLMENU theScrollMenu = null;

        #endregion
        
        #region ScrollMenu Things:
        /// <summary>
        /// True while a scroll menu owns the display. startScrollMenuMode refuses to open a second
        /// one while it is set.
        /// </summary>
        internal bool isInScrollMenu = false;
        /// <summary>
        /// Shown on the top line during a scroll menu. It is longer than the 19-character window,
        /// so timer 1 scrolls it.
        /// </summary>
        private string scrollMenuCategory = "+ AND - TO SCROLL. PRESS OK TO ACCEPT";
        #endregion

        /// <summary>
        /// Both scroll timers start ticking here, before any text is set. With empty lines each
        /// tick only resets the position and sleeps.
        /// </summary>
        public FrontPanelGUI()
        {
            // Throws if a previous instance has set _initialized.
            if (_initialized) throw new Exception("Front Panel GUI can only be a singleton");

            // AutoReset with a 500 ms interval gives the pace of scrolling: one character per tick
            // once the opening pause is over.
            _autoScrollTimer1.AutoReset = true;
            _autoScrollTimer1.Elapsed += new ElapsedEventHandler(_autoScrollTimer1_Elapsed);
            _autoScrollTimer1.Interval = 500;
            _autoScrollTimer1.Enabled = true;

            _autoScrollTimer2.AutoReset = true;
            _autoScrollTimer2.Elapsed += new ElapsedEventHandler(_autoScrollTimer2_Elapsed);
            _autoScrollTimer2.Interval = 500;
            _autoScrollTimer2.Enabled = true;

            // The hold timer is only wired up here; LowerRightKeyPress sets its interval and
            // starts it.
            buttonHoldTimer_2200.Elapsed += new ElapsedEventHandler(buttonHoldTimer_2200_Elapsed);
        }

        /// <summary>
        /// A top-line entry of the full menu. Its details are the bottom-line choices that the up
        /// and down buttons step through.
        /// </summary>
        public class MenuCategory
        {
            public string title;

            public int numDetails()
            {
                return Details.Count;
            }

            public string detailTitle(int index)
            {
                return Details[index].title;
            }

            /// <summary>
            /// Compares titles with string equality, so the match is exact and case-sensitive.
            /// </summary>
            public bool hasDetail(string name)
            {
                foreach (MenuDetail detail in Details)
                {
                    if (detail.title == name) return true;
                }
                return false;
            }

            /// <summary>
            /// Removes every detail with that title, not just the first one. Matches are gathered
            /// into temp first, because removing from Details while enumerating it would throw.
            /// </summary>
            public void rmvDetail(string name)
            {
                try
                {
                    // Collected first and then removed, so the foreach over Details is never
                    // changed under it.
                    List<MenuDetail> temp = new List<MenuDetail>();
                    foreach (MenuDetail detail in Details)
                    {
                        if (detail.title == name) temp.Add(detail);
                    }
                    foreach (MenuDetail detail in temp)
                    {
                        Details.Remove(detail);
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Kept private, so callers reach details only by index through getDetail and
            /// detailTitle, or by title through hasDetail and rmvDetail.
            /// </summary>
            private List<MenuDetail> Details = new List<MenuDetail>();
            //choices in a scroll Menu involve going between topText and bottomText.  For example, going between Resolution 1080p and 720p.

            public MenuCategory(string name)
            {
                title = name;
            }

            public void addDetail(MenuDetail detail)
            {
                Details.Add(detail);
            }

            internal void clearDetails()
            {
                Details.Clear();
            }

            internal MenuDetail getDetail(int index)
            {
                return Details[index];
            }
        }

        /// <summary>
        /// A bottom-line menu entry. Each button action runs only if its has-flag is set, and a
        /// flag set to true needs the matching addDelegate call before that button is pressed, or
        /// the call goes to a null delegate.
        /// </summary>
        public class MenuDetail
        {
            //detail methods must take no arguments.
            //detail methods must be encapsulated in a delegate for this to work

            public delegate void _action_OK();
            public delegate void _action_Plus();
            public delegate void _action_Minus();
            /// <summary>
            /// One delegate per button. Calling an addDelegate method again replaces the stored
            /// delegate rather than adding to it.
            /// </summary>
            private _action_OK _theOKAction;
            private _action_Plus _thePlusAction;
            private _action_Minus _theMinusAction;

            public string title;
            /// <summary>
            /// Public, so these flags can be switched after construction to enable or disable a
            /// button's action.
            /// </summary>
            public bool hasAction_OK = false;
            public bool hasAction_Minus = false;
            public bool hasAction_Plus = false;

            /// <summary>
            /// The flags default to false, so a detail built with only a name ignores OK, plus and
            /// minus.
            /// </summary>
            public MenuDetail(string name, bool okAction = false, bool plusAction = false, bool minusAction = false)
            {
                title = name;
                hasAction_OK = okAction;
                hasAction_Plus = plusAction;
                hasAction_Minus = minusAction;
            }

            public void addDelegate_OK(_action_OK del)
            {
                _theOKAction = del;
            }

            public void addDelegate_Plus(_action_Plus del)
            {
                _thePlusAction = del;
            }

            public void addDelegate_Minus(_action_Minus del)
            {
                _theMinusAction = del;
            }


            /// <summary>
            /// Runs the OK delegate in the calling thread, so the panel waits until the action
            /// returns.
            /// </summary>
            internal void performOKAction()
            {
                if (hasAction_OK)
                {
                    _theOKAction();
                }
            }

            internal void performMinusAction()
            {
                if (hasAction_Plus)
                {
                    _thePlusAction();
                }
            }

            internal void performPlusAction()
            {
                if (hasAction_Minus)
                {
                    _theMinusAction();
                }
            }
        }

        /// <summary>
        /// One page of the minimum detail menu: the text for the top line and the text for the
        /// bottom line.
        /// </summary>
        public class MinDetailMenuItem
        {
            internal string topText;
            internal string bottomText;
            public MinDetailMenuItem(string top, string bot)
            {
                topText = top;
                bottomText = bot;
            }
        }

        /// <summary>
        /// Takes over the display to choose one string from a list. It records where the full menu
        /// was and holds the option list with "(CANCEL)" always at index 0.
        /// </summary>
        public class SCROLLMENU //a class to handle all operations of scroll menus
        {
            #region Fields
            private SCROLLMENU_TYPES _theScrollMenuType;
            public enum SCROLLMENU_TYPES { ERROR, RESOLUTION, PATTERN_MODE, PATTERN_NAME }
            private FrontPanelGUI _theFrontPanelGUI;
            /// <summary>
            /// Captured at construction from the GUI's current location.
            /// </summary>
            private int oldCategoryIndex;
            private MenuCategory oldCategoryItem;
            private int oldDetailIndex;
            private MenuDetail oldDetailItem;
            private List<string> optionsList;
            private int currentOption;
            #endregion

            #region Properties
            /// <summary>
            /// Index into optionsList, including the "(CANCEL)" entry at 0.
            /// </summary>
            public int currentOptionIndex
            {
                get
                {
                    return currentOption;
                }
                private set { }
            }
            public SCROLLMENU_TYPES scrollMenuType
            {
                get
                {
                    return _theScrollMenuType;
                }
                private set
                {
                    _theScrollMenuType = value;
                }
            }

            /// <summary>
            /// Text of the option at currentOption.
            /// </summary>
            public string selectedText
            {
                get
                {
                    return optionsList[currentOption].ToString();
                }
                private set { }
            }

            public string getOption(int index)
            {
                return optionsList[index];
            }
            #endregion

            #region Methods
            public void nextOption()
            {
                changeOption(true);
            }
            public void prevOption()
            {
                changeOption(false);
            }
            /// <summary>
            /// Wraps at both ends. With three entries, forward from 2 goes to 0 and backward from 0
            /// goes to 2.
            /// </summary>
            private void changeOption(bool forward)
            {
                if (forward)
                {
                    // Increment first, then wrap past the last index back to 0.
                    currentOption++;
                    if (!(currentOption < optionsList.Count)) currentOption = 0;
                }
                else
                {
                    // Decrement first, then wrap below 0 to the last index.
                    currentOption--;
                    if (!(currentOption > -1)) currentOption = optionsList.Count - 1;
                }
            }
            #endregion

            #region Delegates
            /// <summary>
            /// Receives the chosen text and its index among the caller's options, that is, counting
            /// without "(CANCEL)".
            /// </summary>
            public System.Func<string, int, bool> resultMethod;
            #endregion
            
            #region Constructors
            /// <summary>
            /// Constructor for the ScrollMenu class type.
            /// </summary>
            /// <param name="theGUI">The GUI that the ScrollMenu will redefine</param>
            /// <param name="type">The SCROLLMENU type that the ScrollMenu will be</param>
            public SCROLLMENU(FrontPanelGUI theGUI, SCROLLMENU_TYPES type, System.Func<string, int, bool> resultMethodCall)
            {
                // Needs at least one category with a detail at the current location, since both
                // are indexed here and would throw otherwise.
                _theFrontPanelGUI = theGUI;

                // The category and detail are stored both as indices and as objects.
                oldCategoryIndex = theGUI.currentCategory;
                oldCategoryItem = theGUI._Categories[oldCategoryIndex];
                
                oldDetailIndex = theGUI.currentDetail;
                oldDetailItem = theGUI._Categories[oldCategoryIndex].getDetail(oldDetailIndex);

                optionsList = new List<string>();

                // Added before the caller's options, so the caller's first option ends up at index
                // 1.
                optionsList.Add("(CANCEL)");
                currentOption = 0;

                scrollMenuType = type;

                resultMethod = resultMethodCall;
            }
            #endregion

            #region DelegateMethods
            /// <summary>
            /// Appended after "(CANCEL)" in the order given.
            /// </summary>
            public void addMenuOptions(List<string> options)
            {
                optionsList.AddRange(options);
            }
            #endregion
        }
        #region properties and methods

        #region topLine
        /// <summary>
        /// Setting the top line restarts its scroll from the first character, in the forward
        /// direction, and redraws at once.
        /// </summary>
        public string _categoryText
        {
            set
            {
                line1Text = value;
                line1Length = line1Text.Length;
                // Reset here so a new text never starts part-way through from the old text's
                // position.
                line1Position = 0;
                line1Forward = true;
                quickUpdateDisplay();
            }
            get { return line1Text; }
        }
        public string _detailText
        {
            set
            {
                line2Text = value;
                line2Length = line2Text.Length;
                line2Position = 0;
                line2Forward = true;
                quickUpdateDisplay();
            }
            get { return line2Text; }
        }

        /// <summary>
        /// Only forwards to updateDisplay.
        /// </summary>
        void quickUpdateDisplay()
        {
            updateDisplay();
        }

        /// <summary>
        /// Draws a 19-character window of each line starting at its scroll position, pads short
        /// text with spaces, then resends all six LED states. Example: "RESOLUTION" at position 0
        /// gives its 10 characters followed by 9 spaces. writeLine then pads the line to 20
        /// characters.
        /// </summary>
        void updateDisplay()
        {
            // If an exception escapes the writes, it is caught below, so the release at the end is
            // always reached.
            updateMutex.WaitOne();
            try
            {
                List<char> characters = new List<char>();
                // The window is 19 characters wide, starting at the line's scroll position.
                for (int i = line1Position; i < line1Position + 19; i++)
                {
                    try
                    {
                        characters.Add(line1Text[i]);
                    }
                    catch
                    {
                        // Indexing past the end of the text throws, which ends the copy at the
                        // last character; the loop below pads the rest.
                        break;
                    }
                }
                // Pads so the new text fully covers whatever the previous text left on the line.
                while (characters.Count < 19)
                {
                    characters.Add(' ');
                }
                
                string line1String = new string(' ',0);
                foreach (char c in characters) 
                { 
                    line1String += c;
                }
                // Row 0 is the top line.
                LCDCONTROL.writeLine(0, line1String);
                
                characters = new List<char>();
                for (int i = line2Position; i < line2Position + 19; i++)
                {
                    try
                    {
                        characters.Add(line2Text[i]);
                    }
                    catch
                    {
                        break;
                    }
                }
                while (characters.Count < 19)
                {
                    characters.Add(' ');
                }
                // Cleared on every redraw, so the arrow pad LED is sent as off each time.
                LED_Keypad_On = false;
                
                
                string line2String = new string(' ',0);
                foreach (char c in characters) 
                {
                    line2String += c;
                }
                // Row 1 is the bottom line.
                LCDCONTROL.writeLine(1, line2String);

                // Sends all six LED states in one message after both lines.
                LCDCONTROL.setLEDs(LED_Keypad_On, LED_F1_On, LED_F2_On, LED_F3_On, LED_F4_On, LED_F5_On);
                
                
            }
            catch (Exception e)
            {
                ELog.SaveException(e, "Error updating displays.");
            }
            // Released after the try/catch, so a logged failure does not leave the mutex held.
            updateMutex.ReleaseMutex();
        }

        /// <summary>
        /// Picks a marker pair by where the current index sits: first and last at once, first only,
        /// last only, or in between. Row 0 uses the category index, row 1 the detail index.
        /// </summary>
        char[] getarrowChar(int row)
        {
            if (row == 0)
            {
                if (currentCategory == 0 && currentCategory == _maxCategories - 1) return new char[] { ' ' };
                else if (currentCategory == 0) return new char[] { '\\', '1' };
                else if (currentCategory == _maxCategories - 1) return new char[] { '\\', '0' };

                return new char[] { '\\', '2' };
            }
            else if (row == 1)
            {
                if (currentDetail == 0 && currentDetail == _maxDetails - 1) return new char[] { ' ' };
                else if (currentDetail == 0) return new char[] { '\\', '4' };
                else if (currentDetail == _maxDetails - 1) return new char[] { '\\', '3' };

                return new char[] { '\\', '5' };
            }
            return new char [] { ' ' };
        }
        #endregion

        /// <summary>
        /// Each line has its own timer. The handler disables its timer while it runs, since the
        /// 1500 ms sleeps are longer than the 500 ms interval and ticks would otherwise overlap,
        /// and leaves it off when setBusy(true) came meanwhile; setBusy(false) starts it again.
        /// updateDisplay redraws both lines, so either timer also refreshes the other line at its
        /// current position.
        /// </summary>
        private void _autoScrollTimer1_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Starts the tick that the summary above covers.
            _autoScrollTimer1.Enabled = false;
            try
            {
                // Scrolls while position < length - 17. Example: a 25-character text is drawn at
                // positions 0 to 7. At 8 the position resets and the tick waits 1500 ms, and the
                // next tick draws from 0 again. Text of 17 characters or fewer never enters this
                // branch, so the line is never redrawn by this timer.
                if (line1Position < line1Length - 17)
                {
                    updateDisplay();
                    // Holds the start of the text on screen for 1500 ms before the first shift.
                    if (line1Position == 0) Thread.Sleep(1500);
                    line1Position++;
                }
                else
                {
                    // Resets without drawing; the next tick draws the start again.
                    line1Position = 0;
                    Thread.Sleep(1500);
                    // Re-enables only if setBusy(true) did not arrive during the sleep.
                    _autoScrollTimer1.Enabled = !isBusy;
                    return;
                }
            }
            catch
            {

            }
            _autoScrollTimer1.Enabled = !isBusy;
        }

        private void _autoScrollTimer2_Elapsed(object sender, ElapsedEventArgs e)
        {
            _autoScrollTimer2.Enabled = false;
            try
            {
                // Uses the same threshold of length - 17 as timer 1.
                if (line2Position < line2Length - 17)
                {
                    updateDisplay();
                    if (line2Position == 0) Thread.Sleep(1500);
                    line2Position++;
                }
                else
                {
                    line2Position = 0;

                    Thread.Sleep(1500);

                    _autoScrollTimer2.Enabled = !isBusy;

                    return;
                }
            }
            catch
            {
            }
            _autoScrollTimer2.Enabled = !isBusy;
        }

        #region FullMenuCode:
        //FullMenuCode:
        private int _maxCategories
        {
            // Recomputed on each read from the list.
            get
            {
                return _Categories.Count;
            }
        }

        /// <summary>
        /// Reads the detail count of the current category, so currentCategory must be a valid
        /// index.
        /// </summary>
        private int _maxDetails
        {
            get
            {
                return _Categories[currentCategory].numDetails();
            }
        }

        /// <summary>
        /// Does not wrap. On the last category nothing changes, and each move resets the detail
        /// index to 0.
        /// </summary>
        private void showNextCategory()
        {
            // Stops at the last category.
            if (currentCategory == _maxCategories - 1) return;
            currentCategory++;
            currentDetail = 0;
            SetCategory(currentCategory);
            SetDetails(currentDetail);
        }

        private void showPrevCategory()
        {
            if (currentCategory == 0) return;
            currentCategory--;
            currentDetail = 0;
            SetCategory(currentCategory);
            SetDetails(currentDetail);
        }

        /// <summary>
        /// Does not wrap. Up and down stop at the first and last detail.
        /// </summary>
        private void showNextDetail()
        {
            if (currentDetail == _maxDetails - 1) return;
            currentDetail++;
            SetDetails(currentDetail);
        }

        private void showPrevDetail()
        {
            if (currentDetail == 0) return;
            currentDetail--;
            SetDetails(currentDetail);
        }

        /// <summary>
        /// Appends to the end. The display is not redrawn; call Start or SetCategory to show it.
        /// </summary>
        public void addCategory(MenuCategory mc)
        {
            _Categories.Add(mc);
        }

        /// <summary>
        /// Removing an earlier entry shifts currentCategory down so it still points at the same
        /// category. Example: with current 3, removing index 1 gives current 2. Removing the
        /// current entry shows the first detail of the entry that takes its place, or of the one
        /// before it when it was the last. No redraw while busy, so the Busy text stays.
        /// </summary>
        public void removeCategory(MenuCategory mc)
        {
            try
            {
                // Found by reference, since MenuCategory does not override Equals.
                int index = _Categories.IndexOf(mc);
                if (index == -1) return;
                if (index < currentCategory)
                {
                    currentCategory--;
                }
                else if (index == currentCategory)
                {
                    currentDetail = 0;
                }
                _Categories.Remove(mc);
                // Example: with three entries and the last one (index 2) current, removal leaves
                // Count 2, so currentCategory steps back to 1.
                if (currentCategory > 0 && currentCategory == _Categories.Count) currentCategory--;
                if (!isBusy)
                {
                    SetCategory(currentCategory);
                    SetDetails(currentDetail);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Puts mc where old stands, so currentCategory still points at the same entry; without
        /// old in the list, mc is added at the end. No redraw while busy, as in removeCategory.
        /// </summary>
        public void replaceCategory(MenuCategory old, MenuCategory mc)
        {
            // Found by reference, like removeCategory.
            int index = _Categories.IndexOf(old);
            if (index == -1)
            {
                addCategory(mc);
                return;
            }
            _Categories[index] = mc;
            if (!isBusy)
            {
                SetCategory(currentCategory);
                SetDetails(currentDetail);
            }
        }

        /// <summary>
        /// Removes every category with that title. Unlike the overload that takes the object, it
        /// changes neither the current indices nor the display.
        /// </summary>
        public void removeCategory(string name)
        {
            try
            {
                // Gathers the matches first, so _Categories is not modified while it is being
                // enumerated.
                List<MenuCategory> temp = new List<MenuCategory>();
                foreach (MenuCategory cat in _Categories)
                {
                    if (cat.title == name) temp.Add(cat);
                }
                foreach (MenuCategory cat in temp)
                {
                    _Categories.Remove(cat);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves only the two indices, not the category or detail objects.
        /// </summary>
        public void memorizeLocation()
        {
            lastCategory = currentCategory;
            lastDetail = currentDetail;
        }

        /// <summary>
        /// Assumes the saved indices are still valid for _Categories as it is now, since they are
        /// not adjusted when entries change in between.
        /// </summary>
        public void recallLocation()
        {
            currentCategory = lastCategory;
            currentDetail = lastDetail;
            SetCategory(lastCategory);
            SetDetails(lastDetail);
        }

        /// <summary>
        /// Shows the first category and its first detail. With no categories yet, SetCategory and
        /// SetDetails leave the lines untouched.
        /// </summary>
        internal void Start()
        {
            SetCategory(0);
            SetDetails(0);
        }

        /// <summary>
        /// Shows the current category's detail p on the bottom line. Before the first category is
        /// added, and for an index past the end, the lines are left as they are.
        /// </summary>
        internal void SetDetails(int p)
        {
            if (currentCategory < _maxCategories && p < _maxDetails) _detailText = _Categories[currentCategory].detailTitle(p);
        }

        /// <summary>
        /// Shows category p's title on the top line.
        /// </summary>
        internal void SetCategory(int p)
        {
            if (p < _maxCategories) _categoryText = _Categories[p].title;
        }

        internal void DownButton()
        {
            showNextDetail();
        }

        internal void UpButton()
        {
            showPrevDetail();
        }

        internal void LeftButton()
        {
            showPrevCategory();
        }

        internal void RightButton()
        {
            showNextCategory();
        }

        /// <summary>
        /// While busy, both timers are off and the panel shows a fixed Busy message. Clearing busy
        /// restarts the timers and redraws the stored texts.
        /// </summary>
        public void setBusy(bool busy)
        {
            isBusy = busy;
            if (busy)
            {
                // Stopped first so that no tick can overwrite the Busy message.
                _autoScrollTimer1.Enabled = false;
                _autoScrollTimer2.Enabled = false;
                // Written directly, so line1Text and line2Text keep the menu texts to be redrawn
                // later.
                LCDCONTROL.writeLine(0, "Busy");
                LCDCONTROL.writeLine(1, "Please Wait...");
            }
            else
            {
                // Restarting the timers lets scrolling go on from the positions they had before.
                _autoScrollTimer1.Enabled = true;
                _autoScrollTimer2.Enabled = true;
                updateDisplay();
            }
        }

        /// <summary>
        /// Reloads both texts from the current location but keeps the scroll positions, unlike the
        /// setters. Throws if the location is out of range.
        /// </summary>
        internal void redraw()
        {
            // Assigned to the fields directly, so the setters' position reset and immediate redraw
            // are bypassed.
            line1Text = _Categories[currentCategory].title;
            line2Text = _Categories[currentCategory].getDetail(currentDetail).title;
            updateDisplay();
        }

        /// <summary>
        /// The detail at the current location. It throws when there are no categories or the
        /// current category has no details.
        /// </summary>
        MenuDetail _immediateDetail
        {
            get
            {
                return _Categories[currentCategory].getDetail(currentDetail);
            }
        }

        internal void OKButton()
        {
            if (_immediateDetail.hasAction_OK)
            {
                _immediateDetail.performOKAction();
            }
        }

        internal void PlusButton()
        {
            if (_immediateDetail.hasAction_Plus)
            {
                _immediateDetail.performMinusAction();
            }
        }

        internal void MinusButton()
        {
            if (_immediateDetail.hasAction_Minus)
            {
                _immediateDetail.performPlusAction();
            }
        }
        #endregion

        #region Scroll Menu Modes:
        /// <summary>
        /// Leaves the scroll menu, then reports the choice. "(CANCEL)" skips the callback. Any
        /// other option calls resultMethod with the text and its index among the caller's options.
        /// </summary>
        internal void OKButtonScrollMenu()
        {
            string selection;
            // Restores the full menu texts first, so the callback starts from the normal display.
            stopScrollMenuMode(out selection);
            // Subtracts one for the leading "(CANCEL)". Example: the caller's options 1080p and
            // 720p are stored at indices 1 and 2. Choosing 720p leaves currentOptionIndex 2, so
            // the callback receives index 1.
            int index = theScrollMenu.currentOptionIndex - 1;

            // Option 0 is always the "(CANCEL)" entry added by the SCROLLMENU constructor.
            if (selection == "(CANCEL)")
            {
                index = -1;
                selection = "";
            }
            else
            {
                // The location is kept as the other panel actions keep it, unless the result
                // opened a further scroll menu.
                memorizeLocation();
                theScrollMenu.resultMethod(selection, index);
                if (!isInScrollMenu) recallLocation();
                // After the callback, the bottom line shows the chosen option's text.
                _detailText = theScrollMenu.getOption(theScrollMenu.currentOptionIndex);
            }
        }

        /// <summary>
        /// Plus steps forward and minus steps back through the options, wrapping at both ends; the
        /// bottom line shows the new option each time.
        /// </summary>
        internal void PlusButtonScrollMenu()
        {
            theScrollMenu.nextOption();
            _detailText = theScrollMenu.getOption(theScrollMenu.currentOptionIndex);
        }

        internal void MinusButtonScrollMenu()
        {
            theScrollMenu.prevOption();
            _detailText = theScrollMenu.getOption(theScrollMenu.currentOptionIndex);
        }
        #endregion

        #region Super Duty Menu Buttons
        /// <summary>
        /// F2 and F5 only switch ControlForm views and leave the panel text alone.
        /// </summary>
        internal void F2Button()
        {//mosnaic display and restore
            ControlForm.theControlForm.toggleMosaicMode();
        }
        /// <summary>
        /// Each operation is wrapped in its own busy period, so the menu is redrawn once between
        /// saving displays and exporting the error log.
        /// </summary>
        internal void F3Button()
        {//save all displays (all are screenshotted and saved with filename [serial].jpg, and EDID info is saved <serial>.edid.txt and <serial>.inf (manufacturer pnp codes))
            // Holds the Busy message while EDIDSerializer.SaveAllDisplays runs on this thread.
            setBusy(true);
            EDIDSerializer.SaveAllDisplays();
            setBusy(false);
            setBusy(true);
            ELog.ExportErrorLog();
            setBusy(false);
        }
        /// <summary>
        /// Flips ControlForm's tiling flag and redraws each display in turn, with the panel showing
        /// Busy until all are done.
        /// </summary>
        internal void F4Button()
        {//switch from tiled bitmaps to single bitmaps
            setBusy(true);
            // A static flag, so every display's redrawSelf sees the new value.
            ControlForm.bitmaps_tileAllBitmaps = !ControlForm.bitmaps_tileAllBitmaps;
            foreach (GALTETIX.STRUCTS.DISPLAYINFO display in ControlForm.disps_displayInformationList)
            {
                display.redrawSelf();
            }
            setBusy(false);
        }
        internal void F5Button()
        {//toggle info panel and menu
            ControlForm.theControlForm.toggleInfoPanel();
        }
        #endregion

        #region minimum detail menu code

        /// <summary>
        /// Empties the item list. The chapters dictionary is not touched here, and the display is
        /// not redrawn.
        /// </summary>
        public void clearMinDetailItems()
        {
            minDetailMenuItems.Clear();
            minDetailMenuItems = new List<MinDetailMenuItem>();
        }

        public void removeMinDetailItem(MinDetailMenuItem item)
        {
            try
            {
                minDetailMenuItems.Remove(item);
                chapters.Remove(item);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The item goes into the list and into chapters. Adding the same object again makes
        /// chapters.Add throw ArgumentException.
        /// </summary>
        public void addMinDetailItem(MinDetailMenuItem item, bool chapter)
        {
            minDetailMenuItems.Add(item);
            // A true value marks the item as a stop for the lower left key.
            chapters.Add(item, chapter);
        }

        internal void addMinDetailItem(string top, string bot, bool chapter)
        {
            MinDetailMenuItem item = new MinDetailMenuItem(top, bot);
            addMinDetailItem(item, chapter);
        }

        /// <summary>
        /// Wraps by catching the out-of-range read. Past the last item, the index is set to -1 and
        /// the call repeats, so the increment lands on 0.
        /// </summary>
        private void nextMinDetailItem()
        {
            // Guards the retry below, which would recurse without end on an empty list.
            if (minDetailMenuItems.Count == 0) return;
            minDetailMenuIndex++;
            try
            {
                _categoryText = minDetailMenuItems[minDetailMenuIndex].topText;
                _detailText = minDetailMenuItems[minDetailMenuIndex].bottomText;
            }
            catch (Exception)
            {
                // Set to -1 and not 0 because the recursive call increments before reading.
                minDetailMenuIndex = -1; //goes to the beginning
                nextMinDetailItem();
            }
        }

        /// <summary>
        /// Mirror of nextMinDetailItem. Stepping below 0 sets the index to Count, and the recursive
        /// call decrements to the last item, Count - 1.
        /// </summary>
        private void prevMinDetailItem()
        {
            if (minDetailMenuItems.Count == 0) return;
            minDetailMenuIndex--;
            try
            {
                _categoryText = minDetailMenuItems[minDetailMenuIndex].topText;
                _detailText = minDetailMenuItems[minDetailMenuIndex].bottomText;
            }
            catch (Exception)
            {
                // Example: with 4 items, stepping back from 0 gives -1, which throws; the index is
                // set to 4, and the retry shows item 3.
                minDetailMenuIndex = minDetailMenuItems.Count; //goes to the last index. (NOT count -2, see nextMinDetailItem for details
                prevMinDetailItem();
            }
        }

        /// <summary>
        /// Redraws the item at minDetailMenuIndex, which must be in range or this throws.
        /// </summary>
        private void refreshCurrentMinDetailItem()
        {
            _categoryText = minDetailMenuItems[minDetailMenuIndex].topText;
            _detailText = minDetailMenuItems[minDetailMenuIndex].bottomText;
        }

        internal void UpperLeftKeyPress()
        {
            prevMinDetailItem();
        }

        internal void UpperRightKeyPress()
        {
            nextMinDetailItem();
        }

        internal void LowerLeftKeyPress()
        {
            cycleNextChapter();
        }

        /// <summary>
        /// Scanning past the end throws, and the fallback jumps to item 0 whether or not it is a
        /// chapter. It does not search again from the start. Example: with chapters at 1 and 3 and
        /// current index 3, index 4 is not a chapter, 5 throws, and item 0 is shown. With an empty
        /// list nothing is shown.
        /// </summary>
        private void cycleNextChapter()
        {//will run through the chapters dictionary looking for the next chapter, and then will follow
            try
            {
                int i = minDetailMenuIndex + 1; //starting from index + 1 (the next one)
                while (true)
                {
                    if (chapters[minDetailMenuItems[i]] == true)
                    {
                        setMinDetailItem(minDetailMenuItems[i]);
                        return;
                    }
                    i++;
                }
            }
            catch
            {
                setMinDetailItem(minDetailMenuItems.FirstOrDefault());
                return;
            }
        }

        /// <summary>
        /// A null item or one not in the list changes nothing. IndexOf returns the first position
        /// if the same object appears twice.
        /// </summary>
        private void setMinDetailItem(MinDetailMenuItem item) // sets the display to the selected item
        {
            if (minDetailMenuItems.Contains(item)) //if the minDetailMenuItem is in the list
            {
                minDetailMenuIndex = minDetailMenuItems.IndexOf(item); //set the value of minDetailMenuIndex to be the equivalent of the item index.
                _categoryText = item.topText;
                _detailText = item.bottomText;
            }
        }

        /// <summary>
        /// Starts a one-shot 5000 ms hold timer. If the key is still down when it fires, the
        /// release runs the firmware update.
        /// </summary>
        internal void LowerRightKeyPress()
        {
            // AutoReset false makes the timer fire once for each press.
            buttonHoldTimer_2200.AutoReset = false;
            buttonHoldTimer_2200.Interval = 5000;
            buttonHoldTimer_2200.Enabled = true;
            buttonHoldTimer_2200.Start();
            // Cleared on each press, so only the hold that starts here can arm the update.
            buttonHoldTimer_2200_elapsed = false;
            _detailText = "Hold key to update firmware";
        }

        /// <summary>
        /// Runs on a timer thread after 5000 ms of holding, and only changes the flag and the
        /// prompt.
        /// </summary>
        private void buttonHoldTimer_2200_Elapsed(object sender, ElapsedEventArgs e)
        {
            buttonHoldTimer_2200_elapsed = true;
            _detailText = "Release key now to complete operation";
        }

        /// <summary>
        /// Stops the hold timer, so a release before 5000 ms just restores the bottom line. After a
        /// full hold, it searches for update files and runs the one with the highest version
        /// number.
        /// </summary>
        internal void LowerRightKeyRelease()
        {
            buttonHoldTimer_2200.AutoReset = false;
            buttonHoldTimer_2200.Interval = 5000;
            // Stopped before the flag is read, so the flag reflects only whether the hold reached
            // 5000 ms.
            buttonHoldTimer_2200.Stop();
            buttonHoldTimer_2200.Enabled = false;
            try
            {
                // Any exception from the search, the parse or the update is logged below, and the
                // bottom line is restored either way.
                if (buttonHoldTimer_2200_elapsed)
                {
                    _detailText = "Attempting to update...";
                    GALTETIX.UPDATE.AvailableUpdates.searchUpdates();
                    List<String> bins = GALTETIX.UPDATE.AvailableUpdates.getUpdatesStr();
                    int max = -1;
                    String best = "";
                    foreach (String bin in bins)
                    {
                        // The version is the part after the last underscore and before the first
                        // dot. Example: "panel_12.bin" gives "12.bin", then "12", then 12. A name
                        // without a number there makes Int16.Parse throw, so no update runs.
                        short v = Int16.Parse(bin.Split('_').Last().Split('.').First());
                        // Strict comparison, so between equal versions the first one listed is
                        // kept.
                        if (v > max)
                        {
                            max = v;
                            best = bin;
                        }
                    }
                    GALTETIX.UPDATE.AvailableUpdates.runUpdate(best);
                    
                    
                }
            }
            catch (Exception e)
            {
                ELog.SaveException(e, "Error updating firmware");
            }
            // Cleared, so the next release does not run the update unless a new hold reaches 5000
            // ms.
            buttonHoldTimer_2200_elapsed = false;
            // After every release, the bottom line shows the IPv4 address from Ntwrk.
            _detailText = "IP:" + Ntwrk.IPV4_ADDR;
        }
        #endregion

        #region New scroll Menu Modes

        /// <summary>
        /// Returns false and changes nothing if a scroll menu is already open. Otherwise it builds
        /// the menu from the current location and shows "(CANCEL)" first.
        /// </summary>
        internal bool startScrollMenuMode(List<string> options, SCROLLMENU.SCROLLMENU_TYPES type, System.Func<string, int, bool> resultMethod)
        {
            // Only one scroll menu can be open at a time.
            if (isInScrollMenu == true)
                return false;
            else
            {
                isInScrollMenu = true;
                // The SCROLLMENU constructor reads the current category and detail, so the full
                // menu must be positioned on a valid entry.
                theScrollMenu = new SCROLLMENU(this, type, resultMethod);
                theScrollMenu.addMenuOptions(options);
                
                // Both setters reset scrolling; the instruction line then scrolls on timer 1.
                _categoryText = scrollMenuCategory;
                _detailText = theScrollMenu.getOption(0);
                return true;
            }
        }

        /// <summary>
        /// Returns false with an empty selection if no scroll menu is open. Otherwise it clears the
        /// mode, reports the highlighted option's text and restores the full menu display.
        /// </summary>
        internal bool stopScrollMenuMode(out string selection)
        {
            selection = "";
            if (isInScrollMenu == false)
                return false;
            else
            {
                isInScrollMenu = false;
                // Read before the menu texts are restored; theScrollMenu itself stays set for the
                // caller.
                selection = theScrollMenu.selectedText;
                // Restores the texts from currentCategory and currentDetail as they are now.
                _categoryText = _Categories[currentCategory].title;
                _detailText = _Categories[currentCategory].getDetail(currentDetail).title;
                // Draws once more with the restored texts at the scroll positions the setters just
                // reset.
                redraw();
                return true;
            }
        }
        #endregion

        #endregion
    }
}
