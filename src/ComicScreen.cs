using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using SFML.Graphics;
using SFML.Audio;
using SFML.Window;

namespace TalnoNo
{
    /// <summary>
    /// A comic screen, as in, where images show up in panels.
    /// </summary>
    public class ComicScreen : Screen
    {
        
        // CONSTANTS
        const int BUTTONSIZE = 50; // size of buttons
        const float MOVETIME = 0.7f;    // the time it takes from one panel to the next
        const float TEXTANIMTIME = 0.7f; // the time it take to animate the text
       
        // MEMBERS

        // the event to call when this screen is done
		EventHandler<EventArgs> doneEvent;
        // the event to call when the last page is done
        public EventHandler<EventArgs> endpageEvent;
        // the array of comics info (large)
		ComicInfo[] comicArray;
        // the amount of time left to idle
        float curIdleTime;
        // the current position in the comic
        Vector2 curPosition;
        // our start position
        Vector2 startPosition;
        // our target position
        Vector2 targetPosition;
        // the current angle of the screen
        float curAngle;
        // the start angle
        float startAngle;
        // the target angle
        float targetAngle;
        // the current size of the comic
        float curSize;
        // the starting size
        float startSize;
        // the target ending size
        float targetSize;
        // the transition var (to move from one point to the other)
        float curTransition;
        // the current index of the comic panel
        int curIndex = 0;
        // the comic images
        Sprite[] comicImages;
        // where the comic images get drawn
        Point[] comicPositions;
		// the name of the comic
        string comicFilename;
        // the buttons
        MenuButton[] buttons;
        
        // the current comic state
        ComicState comicState = ComicState.moving;
        // if the comic is paused or not
        bool isPaused = false;

        // debug extra info
        string debugInfo;

        float mouseMoveTimer = 1f;
        /// <summary>
        /// Creates the screen
        /// </summary>
        /// <param name="filename">The filename of the comic</param>
        /// <param name="doneevent">The event to call when this screen is done</param>
        public ComicScreen(string filename, EventHandler<EventArgs> doneevent)    
        {
            doneEvent = doneevent;
            comicFilename = filename;

            LoadFile(comicFilename);

            MenuButton prevb = new MenuButton(Constants.optionsData.VideoWidth - 150, Constants.optionsData.VideoHeight - 60, BUTTONSIZE, BUTTONSIZE, GotoPrevPanel);
            MenuButton nextb = new MenuButton(Constants.optionsData.VideoWidth - 80, Constants.optionsData.VideoHeight - 60, BUTTONSIZE, BUTTONSIZE, GotoNextPanel);
            buttons = new MenuButton[] { prevb, nextb };
        }

        public override void LostFocus()
        {
            // Losing focus pauses the comic only while console messages are shown, the same switch
            // that enables the debug keys.
            if(!Assets.screenManager.console.ShowMessages){
                return;
            }
            
            isPaused = true;
        }

        /// <summary>
        /// Loads the comic from file
        /// </summary>
        /// <param name="filename">The name of the comic (without suffix or .)</param>
        void LoadFile(string filename)
        {
            ComicInfo[] infos = ParseFiles(filename);
            // If there are no entries, the screen closes at once and still raises the end-page
            // event, so callers that wait on it keep going.
            if(infos == null || infos.Length <= 0){
                DoneScreen();
                DoEndPageEvent();
                return;
            }

            BaseConstructor(infos);
        }

        /// <summary>
        /// Parses all of the entries (everything between brackets) in the file.
        /// </summary>
        /// <param name="filename">The name of the comic, without suffix or extension</param>
        ComicInfo[] ParseFiles(string filename)
        {
            //open the comics file
            string fileContents = Helpers.io.GetFileContents(Helpers.ContentPath("content", "comics", filename + ".txt"));
            if (fileContents == null || fileContents.Length <= 0)
            {
                string error = string.Format("Error: cannot access comic entry: {0}", filename);
                Assets.screenManager.console.AddMessage(error);
                return null;
            }

            //parses all of the image data and shoves it onto the stack.
            if (!GetImages(fileContents, filename))
            {
                string error = string.Format("Error: failed to load image for comic entry: {0}", filename);
                Assets.screenManager.console.AddMessage(error);
                return null;
            }

            //loop thru the file un8til we find each individual comic entry and parse it.
            List<ComicInfo> entryList = new List<ComicInfo>();
            bool cont = true;
            while (cont)
            {
                //find the bracket until the end
                int openBracket = fileContents.IndexOf("{", StringComparison.CurrentCultureIgnoreCase);
                if (openBracket < 0)
                {
                    cont = false;
                    continue;
                    //we're at the end of the file
                }
                fileContents = fileContents.Remove(0, openBracket + 1);
                //the file leads up to the ending bracket.
                int closeBracket = fileContents.IndexOf("}", StringComparison.CurrentCultureIgnoreCase);
                if (closeBracket < 0)
                {
                    cont = false;
                    string error = string.Format("Error: comic missing end bracket: {0}", filename);
                    Assets.screenManager.console.AddMessage(error);
                    continue;
                    //bad syntax, we're missing an end bracket
                }
                //cool, we got the entry content
                string entryContents = fileContents.Substring(0, closeBracket);
                string[] entryContentLines = Helpers.CommentStrip(entryContents);

                // One bad entry stops the parse, but the entries already read are still returned
                // and shown.
                ComicInfo newComicEntry = ParseEntry(entryContentLines, filename);
                if (newComicEntry == null)
                {
                    string error = string.Format("Error: problem loading comic entry: {0}", filename);
                    Assets.screenManager.console.AddMessage(error);
                    cont = false;
                    continue;
                    //bad syntax
                }

                entryList.Add(newComicEntry);  //yay we got one
            }
            return entryList.ToArray();
        }

        /// <summary>
        /// Loads the images (before any comic entries)
        /// into a sprite array that we create.
        /// </summary>
        /// <param name="fileContents">The file's contents</param>
        /// <param name="filename">The filename, so if there's an error we can tell the user
        /// half-way useful bull.</param>
        /// <returns></returns>
        bool GetImages(string fileContents, string filename)
        {
            //the lines describing the images.
            string[] imagedata = GetImageData(fileContents);

            if (imagedata == null || imagedata.Length <= 0)
            {
                string error = string.Format("Error: comic entry missing image(s): {0}", filename);
                Assets.screenManager.console.AddMessage(error);
                return false;
            }

            //enumerate thru all of the image data and make spriteimages our of them
            Sprite[] tempSpriteImages = new Sprite[imagedata.Length];
            Point[] tempComicPositions = new Point[imagedata.Length];
            for (int i = 0; i < imagedata.Length; i++)
            {
                // Each image line needs seven fields: a texture name, a source rectangle x y w h,
                // and a draw offset x y. Any fields past the seventh are ignored.
                string[] parts = imagedata[i].Split(new char[]{' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 7)
                {
                    string error = string.Format("Error: Comic entry '{0}' has bad image data (image #{1})", filename, i + 1);
                    Assets.screenManager.console.AddMessage(error);
                    return false;
                }

                for (int j = 0; j < parts.Length; j++)
                {
                    parts[j] = parts[j].Trim();
                }

                //load the image
                Image tempImage = null;
                try
                {
                    tempImage = new Image(Helpers.ContentPath("content", "textures", parts[0] + ".png"));
                }
                catch
                { 
                    string error = string.Format("Error: Comic entry '{0}' has missing image.", filename);
                    Assets.screenManager.console.AddMessage(error);
                    return false;
                }

                tempSpriteImages[i] = new Sprite(tempImage);

                //get the image out of the array of sub rectangles
                //we use 1, 2, 3, 4 because 0 = filename.
                try
                {
                    int x = Convert.ToInt32(parts[1]);
                    int y = Convert.ToInt32(parts[2]);
                    int w = Convert.ToInt32(parts[3]);
                    int h = Convert.ToInt32(parts[4]);
                    // This IntRect is built as left, top, right, bottom rather than width and
                    // height. For example, x=10 and w=100 give a right edge of 110.
                    tempSpriteImages[i].SubRect = new IntRect(x, y, x + w, y + h);
                }
                catch
                {
                    string error = string.Format("Error: Comic entry '{0}' has bad image coordinates (image #{1})", filename, i + 1);
                    Assets.screenManager.console.AddMessage(error);
                    return false;
                }

                //position
                try{
                    int x = Convert.ToInt32(parts[5]);
                    int y = Convert.ToInt32(parts[6]);
                    tempComicPositions[i] = new Point(x, y);
                }
                catch
                {
                    string error = string.Format("Error: Comic entry '{0}' has bad position (image #{1})", filename, i + 1);
                    Assets.screenManager.console.AddMessage(error);
                    return false;
                }
            }

            comicImages = tempSpriteImages;
            comicPositions = tempComicPositions;
            return true;
        }

        /// <summary>
        /// Gets all of the images for this comic file.
        /// </summary>
        /// <param name="fileContents">The parsed file (to be parsed)</param>
        /// <returns></returns>
        string[] GetImageData(string fileContents)
        {
            try
            {
                //find the first bracket
                int firstBracket = fileContents.IndexOf("{", StringComparison.CurrentCultureIgnoreCase);
                // Everything before the first "{" is the image table. If there is no brace at all,
                // Substring throws and this returns null, which GetImages then reports as missing
                // images.
                string startedFile = fileContents.Substring(0, firstBracket);
                return Helpers.CommentStrip(startedFile);
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Parses an individual comic entry.
        /// </summary>
        /// <param name="entryContent">One entry of the comic</param>
        /// <param name="filename">The comic name, for debugging for the user</param>
        /// <returns></returns>
        ComicInfo ParseEntry(string[] entryContent, string filename)
        {
            //if there's fewer than 3 lines, something is seriously wrong
            if (entryContent == null || entryContent.Length < 3)
            {
                string error = string.Format("Error: comic entry has missing lines: {0}", filename);
                Assets.screenManager.console.AddMessage(error);
                return null;
            }

            string[] parts = entryContent[0].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // The position line needs at least two numbers. Anything after the second is ignored.
            if (parts.Length <= 1)
            {
                string error = string.Format("Error: comic entry has missing position parameter: {0}", filename);
                Assets.screenManager.console.AddMessage(error);
                return null;
            }

            //figure out all the constants.
            int posx; int posy; float angle; float zoom; float idletime;
            try
            {
                posx = Convert.ToInt32(parts[0]);
            }
            catch (Exception e)
            {
                string error = string.Format("Error: comic entry has bad positionX: {0} ({1})", filename, e.Message);
                Assets.screenManager.console.AddMessage(error);
                return null;
            }

            try
            {
                posy = Convert.ToInt32(parts[1]);
            }
            catch (Exception e)
            {
                string error = string.Format("Error: comic entry has bad positionY: {0} ({1})", filename, e.Message);
                Assets.screenManager.console.AddMessage(error);
                return null;
            }

            try
            {
                // Angle, zoom and idle time are parsed with the invariant culture so that "0.5"
                // reads the same whatever the system locale is. The positions use Convert's
                // default culture.
                angle = Convert.ToSingle(entryContent[1], CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                string error = string.Format("Error: comic entry has bad angle: {0} ({1})", filename, e.Message);
                Assets.screenManager.console.AddMessage(error);
                return null;
            }

            try
            {
                zoom = Convert.ToSingle(entryContent[2], CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                string error = string.Format("Error: comic entry has bad zoom: {0} ({1})", filename, e.Message);
                Assets.screenManager.console.AddMessage(error);
                return null;
            }

            try
            {
                idletime = Convert.ToSingle(entryContent[3], CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                string error = string.Format("Error: comic entry has bad idletime: {0} ({1})", filename, e.Message);
                Assets.screenManager.console.AddMessage(error);
                return null;
            }

            if (entryContent.Length <= 4)
            {
                return new ComicInfo(new Vector2(posx, posy), angle, zoom, idletime);
            }
            else
            {
                ComicText[] compTexts = GetComicTexts(entryContent);
                if (compTexts == null || compTexts.Length <= 0)
                {
                    string error = string.Format("Error: comic entry has bad text keys: {0}", filename);
                    Assets.screenManager.console.AddMessage(error);
                    return null;
                }
                return new ComicInfo(new Vector2(posx, posy), angle, zoom, idletime, compTexts);
            }
        }

        /// <summary>
        /// Gets the comic texts (all x, y positions) and the key to train.
        /// </summary>
        /// <param name="entryContent">Every line after 4 in the comic entry, which is all of the text lines</param>
        /// <returns></returns>
        ComicText[] GetComicTexts(string[] entryContent)
        {
            List<ComicText> compTexts = new List<ComicText>();
            // Caption lines begin at index 4. Each is "x y words...", and lines with fewer than
            // three fields are skipped. A bad number rejects the whole entry.
            for (int i = 4; i < entryContent.Length; i++)
            {
                if (entryContent[i].Length <= 0)
                {
                    continue;
                }
                string[] parts = entryContent[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                if (parts == null || parts.Length < 3)
                {
                    continue;
                }

                int posx; int posy;
                try
                {
                    posx = Convert.ToInt32(parts[0]);
                    posy = Convert.ToInt32(parts[1]);
                }
                catch
                {
                    return null;
                }

                string caption = string.Empty;

                for (int j = 2; j < parts.Length; j++)
                {
                    // The words are joined back with single spaces, so runs of spaces or tabs in
                    // the file collapse, and every caption ends with a trailing space.
                    caption += parts[j] + " ";
                }
                compTexts.Add(new ComicText(caption, new Vector2(posx, posy)));
            }

            return compTexts.ToArray();
        }

        /// <summary>
        /// Manages the base constructor stuff, so I don't have to write the same code 50 times.
        /// </summary>
        /// <param name="comicarray">The array listing all of the comic panels</param>
        void BaseConstructor(ComicInfo[] comicarray)
        {
            transitionOnTime = 0.1f;
            transitionOffTime = 0.1f;

            //assign the comic array, etc
            //the first index of the array dicates hte startup position.
            comicArray = comicarray;
            // The opening move starts 300 units to the left of panel 0, at four times its zoom and
            // mirrored angle, and glides in from there. This requires at least one entry, which
            // LoadFile guarantees.
            startPosition = comicArray[0].targetPosition + new Vector2(-300f, 0f);
            targetPosition = comicArray[0].targetPosition;

            startSize = comicArray[0].targetSize * 4;
            targetSize = comicArray[0].targetSize;

            startAngle = comicArray[0].targetAngle * -1;
            targetAngle = comicArray[0].targetAngle;

            curIdleTime = comicarray[0].idleTime;
        }

        /// <summary>
        /// Closes out the screen and sends it to the sky.
        /// </summary>
        private void DoneScreen()
        {
            ExitScreen();
        }

        /// <summary>
        /// Calls the event to call when this screen is done.
        /// </summary>
        public override void Exited()
        {
            if (doneEvent != null)
                doneEvent(null, null);
            base.Exited();
        }

        /// <summary>
        /// Update the game.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time since last update.</param>
        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            
            if(isPaused){
                return;
            }
            
            // handle mouse hides
            mouseMoveTimer = Helpers.Transition(elapsedTime, mouseMoveTimer, 1f);

            // if we don't have any images
            if (comicArray == null)
                return;

            // update hte comic state
            if (comicState == ComicState.idle)
            {
                // Idle is not a still frame: the camera keeps drifting right at 4 units per
                // second, so the next move starts from wherever the drift has reached.
                curPosition.X += 4f * elapsedTime;

                // Idle rotation grows away from zero in whichever direction the angle already
                // leans. A tilt of exactly 0 counts as not positive and drifts negative.
                if (curAngle > 0)
                    curAngle += 0.01f * elapsedTime;
                else
                    curAngle += -0.01f * elapsedTime;

                // curTransition is normalised to the 0..1 range here, with curIdleTime as the full
                // span. GotoNextPanel jumps it to 0.999 so the panel ends on the next tick.
                curTransition = Helpers.Transition(elapsedTime, curTransition, curIdleTime);

                if (curTransition >= 1.0f)
                {
                    // wait a second, time's up!
                    curIndex++;
                    comicState = ComicState.moving;
                    // This branch runs after the last panel. There is no entry to move to, so the
                    // target is a point 300 units past the last panel at four times its zoom. The
                    // move then ends the screen.
                    if (curIndex > comicArray.Length - 1)
                    {
                        // a little hex to flick ourselves off the plane
                        startPosition = curPosition;
                        targetPosition = comicArray[comicArray.Length - 1].targetPosition + new Vector2(300f, 0f);

                        startAngle = curAngle;
                        targetAngle = comicArray[comicArray.Length - 1].targetAngle;

                        startSize = curSize;
                        targetSize = comicArray[comicArray.Length - 1].targetSize * 4;
                    }
                    else
                    {
                        // SetPageData must run after curIndex is incremented, because it reads the
                        // new index.
                        SetPageData();
                    }
                    curTransition = 0f;
                }
            }
            else if (comicState == ComicState.moving)
            {
                // This passes MOVETIME as the span, unlike the idle step, which passes
                // curIdleTime. The 1.0 check further down is what ends an ordinary move.
                curTransition = Helpers.Transition(elapsedTime, curTransition, MOVETIME);

                // lerp us out
                float v = Helpers.smoothstep(curTransition);
                curPosition = Helpers.Lerp(startPosition, targetPosition, v);
                curAngle = Helpers.Lerp(startAngle, targetAngle, v);
                curSize = Helpers.Lerp(startSize, targetSize, v);

                // The exit check fires before the general 1.0 check, so the flick-off move never
                // switches back to idle.
                if (curTransition >= 1.0f)
                {
                    // if this is the end
                    // end
                    if (curIndex > comicArray.Length - 1)
                    {
                        DoneScreen();
                        DoEndPageEvent();
                        // Returning here leaves the state dormant, set by DoEndPageEvent, instead
                        // of letting the 1.0 check reset it to idle.
                        return;
                    }
                }

                // Ordinary moves only settle to idle once the transition reaches 1.0, regardless
                // of MOVETIME.
                if (curTransition >= 1.0f)
                {
                    comicState = ComicState.idle;
                    curTransition = 0f;
                }
            }
        }

        void DoEndPageEvent()
        {
            comicState = ComicState.dormant;
            if (endpageEvent != null)
                endpageEvent(null, null);
        }

        /// <summary>
        /// Set's the page's data and what not.
        /// </summary>
        void SetPageData()
        {
            startPosition = curPosition;
            targetPosition = comicArray[curIndex].targetPosition;

            startAngle = curAngle;
            targetAngle = comicArray[curIndex].targetAngle;

            startSize = curSize;
            targetSize = comicArray[curIndex].targetSize;
            curIdleTime = comicArray[curIndex].idleTime;
        }
        
        #region Input

        /// <summary>
        /// Updates this screen's inputs.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time since last whatever.</param>
        /// <param name="inputManager">The nice input manager.</param>
        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (comicState == ComicState.idle)
            {
                // A key press does nothing while curTransition is already at or past 0.999. This
                // keeps a repeated press from stacking on a skip that is still pending.
                if ((inputManager.PressEnter || inputManager.PressSpacebar || inputManager.PressRight || inputManager.PressDown) &&
                    curTransition < 0.999f)
                {
                    GotoNextPanel(null, null);
                }
                else if (inputManager.PressLeft)
                {
                    GotoPrevPanel(null, null);
                }

                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].UpdateInput(elapsedTime, inputManager);
                }
            }

            // handle debug keys
            HandleDebugInput(inputManager);

            // handle returns
            if (inputManager.PressEsc || inputManager.MouseRightClick)
            {
                DoneScreen();
            }
            
            // Any mouse activity resets the timer to 0. Update walks it back toward 1, and the
            // arrows are drawn only while it stays below 1.
            if(inputManager.MouseHasMoved || buttons[0].IsHovering || buttons[1].IsHovering || inputManager.MouseLeftClick){
                mouseMoveTimer = 0;
            }

            // A left click anywhere except over the two buttons also advances. The buttons handle
            // their own clicks through UpdateInput above, so excluding them prevents a double
            // advance. Clicks during a move are ignored.
            if (inputManager.MouseLeftClick && !buttons[0].IsHovering && !buttons[1].IsHovering && comicState != ComicState.moving )
            {
                GotoNextPanel(null, null);
            }

            base.UpdateInput(elapsedTime, inputManager);
        }

        /// <summary>
        /// Handles the debug input keys to see what is wrong with our comics.
        /// </summary>
        /// <param name="inputManager"></param>
        void HandleDebugInput(InputManager inputManager)
        {
            if(!Assets.screenManager.console.ShowMessages){
                return;
            }
            // Reload builds a fresh screen from the file and exits this one. Any layout edits made
            // with the debug keys are discarded rather than saved.
            if (inputManager.PressF12 || inputManager.PressBackslash || inputManager.PressF11)
            {
                Assets.screenManager.AddScreen(new ComicScreen(comicFilename, doneEvent));
                ExitScreen();
            }

            if(inputManager.PressPause || inputManager.PressP){
                isPaused = !isPaused;
            }

            // Without a number key held, the numpad moves the panel in steps of 10. While a digit
            // is held, HandleTextNudge moves that caption instead. There is no panel to move
            // during the exit move.
            if (curIndex <= comicArray.Length - 1 && !inputManager.Hold1 && !inputManager.Hold2 && !inputManager.Hold3 && !inputManager.Hold4 && !inputManager.Hold5 &&
                !inputManager.Hold6 && !inputManager.Hold7 && !inputManager.Hold8 && !inputManager.Hold9 && !inputManager.Hold0)
            {
                if (inputManager.PressNum2)
                {
                    // The edit goes straight into the entry and snaps the camera there, so the
                    // result shows right away without waiting for a move.
                    comicArray[curIndex].targetPosition.Y += 10;
                    curPosition = comicArray[curIndex].targetPosition;
                    updateDebugInfo();
                }
                if (inputManager.PressNum8)
                {
                    comicArray[curIndex].targetPosition.Y -= 10;
                    curPosition = comicArray[curIndex].targetPosition;
                    updateDebugInfo();
                }
                if (inputManager.PressNum4)
                {
                    comicArray[curIndex].targetPosition.X -= 10;
                    curPosition = comicArray[curIndex].targetPosition;
                    updateDebugInfo();
                }
                if (inputManager.PressNum6)
                {
                    comicArray[curIndex].targetPosition.X += 10;
                    curPosition = comicArray[curIndex].targetPosition;
                    updateDebugInfo();
                }
                if (inputManager.PressNum5)
                {
                    updateDebugInfo();
                }
            }

            // Keys 1 to 9 select captions 0 to 8, and key 0 selects caption 9.
            for (int i = 9; i >= 0; i--)
            {
                HandleTextNudge(i, inputManager);
            }
            
            if (inputManager.PressPlus)
            {
                // This guard covers the exit move, when curIndex is past the end. Returning here
                // also skips the remaining debug keys for this frame.
                if (curIndex > comicArray.Length - 1)
                    return;
                comicArray[curIndex].targetSize += 0.1f;
                // Rounding through decimal to one place keeps repeated 0.1 steps from building up
                // float error. For example, 1.2000001 becomes 1.2.
                comicArray[curIndex].targetSize = (float)decimal.Round((decimal)comicArray[curIndex].targetSize, 1);
                curSize = comicArray[curIndex].targetSize;
                updateDebugInfo();
            }
            if (inputManager.PressMinus)
            {
                if (curIndex > comicArray.Length - 1)
                    return;
                comicArray[curIndex].targetSize -= 0.1f;
                comicArray[curIndex].targetSize = (float)decimal.Round((decimal)comicArray[curIndex].targetSize, 1);
                curSize = comicArray[curIndex].targetSize;
                updateDebugInfo();
            }
            if (inputManager.PressBracketLeft)
            {
                if (curIndex > comicArray.Length - 1)
                    return;
                comicArray[curIndex].targetAngle += 0.1f;
                comicArray[curIndex].targetAngle = (float)decimal.Round((decimal)comicArray[curIndex].targetAngle, 1);
                curAngle = comicArray[curIndex].targetAngle;
                updateDebugInfo();
            }
            if (inputManager.PressBracketRight)
            {
                if (curIndex > comicArray.Length - 1)
                    return;
                comicArray[curIndex].targetAngle -= 0.1f;
                comicArray[curIndex].targetAngle = (float)decimal.Round((decimal)comicArray[curIndex].targetAngle, 1);
                curAngle = comicArray[curIndex].targetAngle;
                updateDebugInfo();
            }
            // Holding both brackets resets the angle to 0, after the single-step handlers above
            // have already run.
            if (inputManager.HoldBracketLeft && inputManager.HoldBracketRight)
            {
                if (curIndex > comicArray.Length - 1)
                    return;
                comicArray[curIndex].targetAngle = 0f;
                curAngle = comicArray[curIndex].targetAngle;
                updateDebugInfo();
            }
        }

        /// <summary>
        /// Handles a nudge of the text
        /// </summary>
        /// <param name="textIndex">The text index you want to nudge (checked by hte number key on the keyboard)</param>
        /// <param name="inputManager">The input managaer</param>
        void HandleTextNudge(int textIndex, InputManager inputManager)
        {
            if (!inputManager.Hold1 && !inputManager.Hold2 && !inputManager.Hold3 && !inputManager.Hold4 &&
                !inputManager.Hold5 && !inputManager.Hold6 && !inputManager.Hold7 && !inputManager.Hold8 &&
                !inputManager.Hold9 && !inputManager.Hold0)
            {
                return;
            }

            // The caption is nudged only if the digit key matching textIndex is held. Holding
            // several digits moves every matching caption.
            if ((textIndex == 0 && !inputManager.Hold1) ||
                (textIndex == 1 && !inputManager.Hold2) ||
                (textIndex == 2 && !inputManager.Hold3) ||
                (textIndex == 3 && !inputManager.Hold4) ||
                (textIndex == 4 && !inputManager.Hold5) ||
                (textIndex == 5 && !inputManager.Hold6) ||
                (textIndex == 6 && !inputManager.Hold7) ||
                (textIndex == 7 && !inputManager.Hold8) ||
                (textIndex == 8 && !inputManager.Hold9) ||
                (textIndex == 9 && !inputManager.Hold0))
            {
                return;
            }

            if (curIndex > comicArray.Length - 1)
            {
                return;
            }

            if (comicArray[curIndex].texts == null)
            {
                return;
            }

            // Digits beyond this panel's caption count do nothing.
            if (textIndex > comicArray[curIndex].texts.Length - 1)
            {
                return;
            }

            if (inputManager.PressNum2)
            {
                comicArray[curIndex].texts[textIndex].position.Y += 10;
                updateDebugTextInfo((int)comicArray[curIndex].texts[textIndex].position.X, (int)comicArray[curIndex].texts[textIndex].position.Y);
            }
            if (inputManager.PressNum8)
            {
                comicArray[curIndex].texts[textIndex].position.Y -= 10;
                updateDebugTextInfo((int)comicArray[curIndex].texts[textIndex].position.X, (int)comicArray[curIndex].texts[textIndex].position.Y);
            }
            if (inputManager.PressNum4)
            {
                comicArray[curIndex].texts[textIndex].position.X -= 10;
                updateDebugTextInfo((int)comicArray[curIndex].texts[textIndex].position.X, (int)comicArray[curIndex].texts[textIndex].position.Y);
            }
            if (inputManager.PressNum6)
            {
                comicArray[curIndex].texts[textIndex].position.X += 10;
                updateDebugTextInfo((int)comicArray[curIndex].texts[textIndex].position.X, (int)comicArray[curIndex].texts[textIndex].position.Y);
            }
            if (inputManager.PressNum5)
            {
                updateDebugTextInfo((int)comicArray[curIndex].texts[textIndex].position.X, (int)comicArray[curIndex].texts[textIndex].position.Y);
            }

        }

        void updateDebugInfo()
        {
            debugInfo = string.Format("X: {0}   Y: {1}    Zoom: {2}    Angle: {3}", 
                comicArray[curIndex].targetPosition.X, comicArray[curIndex].targetPosition.Y,
                comicArray[curIndex].targetSize,
                comicArray[curIndex].targetAngle);
        }

        void updateDebugTextInfo(int x, int y)
        {
            debugInfo = string.Format("TEXT   X: {0}   Y: {1}", x, y);
        }

        #endregion

        #region Button Actions

        /// <summary>
        /// Goes back to the previous panel.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Unused</param>
        void GotoPrevPanel(object sender, EventArgs e)
        {
            if(isPaused){
                isPaused = false;
            }
            // Going back is a no-op on the first panel. The index is decremented before
            // SetPageData, so the camera heads to the earlier panel from its current spot.
            if (curIndex <= 0)
                return;

            curTransition = 0f;
            curIndex--;

            SetPageData();
            comicState = ComicState.moving;

            // The earlier panel's captions are reset so they type out again. Otherwise they would
            // stay fully shown from the first pass.
            comicArray[curIndex].curTextBlock = 0;
            comicArray[curIndex].ResetText();
        }

        /// <summary>
        /// Skips ahead to the next panel.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Unused</param>
        void GotoNextPanel(object sender, EventArgs e)
        {
            if(isPaused){
                isPaused = false;
            }
            // Skipping only presets the idle transition. The actual index change and the move
            // happen in Update, which keeps next-panel handling in one place.
            curTransition = 0.999f;
        }

        #endregion

        /// <summary>
        /// Draw the game.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time since last update.</param>
        public override void Draw(float elapsedTime)
        {
            if (comicArray == null)
                return;
            
            // curIndex goes one past the last entry during the exit move, so it is clamped before
            // being passed on.
            int index = Math.Min(curIndex , comicArray.Length - 1);

            Assets.screenManager.drawmanager.DrawFade(Color.Black);

            // draw all the images
            for (int i = 0; i < comicImages.Length; i++)
            {
                Assets.screenManager.drawmanager.DrawRaw(comicImages[i], Helpers.GetScreenCenter(), Color.White,
                    curAngle, curSize, curPosition + new Vector2(-comicPositions[i].X, -comicPositions[i].Y));
            }
            
            // draw the texts!
            DrawText(elapsedTime, index);

            // DRAW THE NEXT!
            if (comicState == ComicState.idle && mouseMoveTimer < 1f && Transition >= 1f)
            {
                // draw the arrows
                for (int i = 0; i < buttons.Length; i++)
                {
                    // back button
                    buttons[i].DrawDebug(buttons[i].IsHovering ? Constants.UICOLOR : new Color(0, 0, 0, 96), new Vector2(0f, 0f));
                    Assets.screenManager.drawmanager.DrawBorder(buttons[i].PositionX - buttons[i].Width / 2, buttons[i].PositionY - buttons[i].Height / 2, BUTTONSIZE, BUTTONSIZE, Color.White);
                    Assets.screenManager.drawmanager.Draw(Sprites.menu.arrow, new Vector2(buttons[i].PositionX, buttons[i].PositionY),
                        buttons[i].IsHovering ? Color.Black : Color.White, i > 0 ? 3.14f : 0f, buttons[i].IsHovering ? 1.6f : 1.4f);
                }
            }

            if (Assets.screenManager.console.ShowMessages)
            {
                if (debugInfo != null)
                {
                    Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid036, debugInfo, new Vector2(50, 200), Color.Yellow, Color.Black, 0f, TextAlign.leftTop, 1.2f);
                }

                if (isPaused)
                {
                    Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid036, "PAUSED. Press Pause to continue.", new Vector2(50, 80), Color.Yellow, Color.Black, 0f, TextAlign.leftTop, 1.2f);
                }
            }
        }
        
        /// <summary>
        /// Handles drawing the text over the comic.
        /// </summary>
        /// <param name="elapsedTime">Time since last frame</param>
        /// <param name="index">The index of the comic we're on</param>
        void DrawText(float elapsedTime, int index)
        {
            // Captions of all panels up to the current one are drawn, so earlier text stays on
            // screen while the camera moves on.
            for (int i = 0; i < comicArray.Length; i++)
            {
                if (i > curIndex)
                    break;

                if (comicArray[i].texts != null && comicArray[i].texts.Length > 0)
                {
                    for (int j = 0; j < comicArray[i].texts.Length; j++)
                    {
                        // Captions animate only while idle, or for panels already passed. The
                        // current panel's text waits until the camera has arrived.
                        if (comicState == ComicState.idle ||
                            i < curIndex)
                        {
                            // Only the block at curTextBlock advances, so the captions of one
                            // panel type out one after another in file order.
                            if (comicArray[i].curTextBlock == j)
                            {
                                comicArray[i].texts[j].trans =
                                    Helpers.Transition(elapsedTime, comicArray[i].texts[j].trans, TEXTANIMTIME);
                            }
                        }

                        if (comicArray[i].texts[j].trans <= 0.0f)
                            continue;

                        if (comicArray[i].texts[j].trans >= 1.0f)
                        {
                            // When a block finishes, the next one is allowed to start.
                            // curTextBlock can end up at texts.Length, which simply matches no
                            // block.
                            if (comicArray[i].curTextBlock == j)
                            {
                                comicArray[i].curTextBlock++;
                            }
                        }

                        // Caption positions are stored the same way as panel positions, negated
                        // relative to the camera, so they move and rotate with the page.
                        Vector2 pos = comicArray[i].texts[j].position * -1f + curPosition;
                        string outtext = comicArray[i].texts[j].text;

                        if (comicArray[i].texts[j].trans < 1.0f)
                        {
                            // The visible character count scales with trans. For example, a
                            // 20-character caption at trans 0.5 shows 10 characters.
                            int length = (int)Helpers.Lerp(0, outtext.Length, comicArray[i].texts[j].trans);
                            outtext = outtext.Remove(length);
                        }

                        Assets.screenManager.drawmanager.DrawString(Assets.Fonts.typolatin045, outtext, Helpers.GetScreenCenter(), Color.White,
                            curAngle, TextAlign.leftTop, curSize, pos);
                    }
                }
            }
        }

        private enum ComicState
        {
            moving,
            idle,
            dormant
        }
    }

    public class ComicInfo
    {
        public Vector2 targetPosition;
        public float targetAngle;
        public float targetSize;

        public ComicText[] texts;
        /// <summary>
        /// This is the index of the caption that is currently typing. It is reset to 0 when the
        /// player returns to this panel.
        /// </summary>
        public int curTextBlock;


        public float idleTime;

        public ComicInfo(Vector2 pos, float angle, float size, float idletime)
        {
            targetPosition = pos;
            targetAngle = angle;
            targetSize = size;
            texts = null;
            idleTime = idletime;
        }

        public ComicInfo(Vector2 pos, float angle, float size, float idletime, ComicText Text)
        {
            targetPosition = pos;
            targetAngle = angle;
            targetSize = size;
            texts = new ComicText[] { Text };
            idleTime = idletime;
        }

        public ComicInfo(Vector2 pos, float angle, float size, float idletime, ComicText[] Texts)
        {
            targetPosition = pos;
            targetAngle = angle;
            targetSize = size;
            texts = Texts;
            idleTime = idletime;
        }

        /// <summary>
        /// Resets all of the texts in the entry.
        /// </summary>
        public void ResetText()
        {
            // An entry without captions has texts set to null, so resetting it does nothing.
            if (texts == null || texts.Length <= 0)
                return;

            for (int i = 0; i < texts.Length; i++)
            {
                texts[i].trans = 0f;
            }
        }
    }

    /// <summary>
    /// Holds the text and key to train to the text.
    /// </summary>
    public class ComicText
    {
        public string text;
        public Vector2 position;
        /// <summary>
        /// trans runs from 0 to 1 and drives the typing effect. ResetText sets it back to 0.
        /// </summary>
        public float trans;  // the value to control the text animation with. if >= 1 we increase comicArray.curTextBlock by one.

        public ComicText(string Txt, Vector2 Pos)
        {
            text = Txt;
            position = Pos;
        }
    }
}
