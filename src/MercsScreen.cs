/*
 * Shows the mercenary hiring screen. It lists goodies from territories the human player owns
 * together with goodies tied to the player's control modes, lets the mouse select one, and slides
 * in a contract page for it. Clicking the hire area spends supplies, marks the goodie hired and
 * starts a signing animation; when that ends, a NameSelector may ask for a squad name before
 * OnPurchase runs. The purchaseables array and its parallel arrays share one index, and
 * selectedIndex links BuyItem, DoneSigning, OnSelectName and GiveItems.
 */
namespace TalnoNo {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using SFML.Graphics;

    internal class MercsScreen : Screen {
        /// <summary>
        /// Each list row is ITEMWIDTH by ITEMHEIGHT pixels, and rows are spaced ITEMHEIGHT +
        /// ITEMGAP = 64 pixels apart.
        /// </summary>
        private const int ITEMWIDTH = 300;
        private const int ITEMHEIGHT = 60;
        private const int ITEMGAP = 4;

        /// <summary>
        /// Durations for a contract page sliding in when its item is selected and sliding out when
        /// it is not.
        /// </summary>
        private const float DESC_TRANS_ONTIME = 0.3f;
        private const float DESC_TRANS_OFFTIME = 0.5f;
        /// <summary>
        /// Size of the hire hit area centred on hirePos; the signature line is drawn at its
        /// top-left corner.
        /// </summary>
        private const int HIREWIDTH = 250;
        private const int HIREHEIGHT = 70;

        private const int DONEWIDTH = 120;
        private const int DONEHEIGHT = 50;

        /// <summary>
        /// Horizontal offset of the list rows from the screen centre, in pixels.
        /// </summary>
        private const int LIST_X = -470;

        /// <summary>
        /// Current vertical scroll: 0 at the top and negative once scrolled down. It is added to
        /// every row's y when drawing and hit-testing.
        /// </summary>
        private float listOffset;
        /// <summary>
        /// While listTransition runs from 0 to 1, listOffset is lerped from listOffsetOrigin to
        /// listOffsetTarget.
        /// </summary>
        private float listTransition;
        private float listOffsetOrigin;
        private float listOffsetTarget;

        /// <summary>
        /// Per-item signature animation progress, advanced only once that item is purchased.
        /// </summary>
        private float[] signatureTransition;
        /// <summary>
        /// Per-item random vertical start offset for the contract page, drawn from RandInt(-48,
        /// 48).
        /// </summary>
        private int[] purchaseableOffset;

        private Goodie[] purchaseables;
        private Vector2[] purchaseablePositions;
        private float[] purchaseableTransition;

        /// <summary>
        /// -1 means no item. selectedIndex is only changed by clicking a hovered row, so it never
        /// returns to -1 once set.
        /// </summary>
        private int selectedIndex = -1;
        private int hoverIndex = -1;

        private event EventHandler<EventArgs> onDone;

        private GeoScape ownerGeoscape;

        /// <summary>
        /// The "Hire" button is being hovered?
        /// </summary>
        private bool hireHover;
        /// <summary>
        /// Centre of the hire area, set in Initialize from the screen centre.
        /// </summary>
        private Vector2 hirePos;

        private Vector2 donePos;

        public MercsScreen(GeoScape geoscape, EventHandler<EventArgs> doneEvent) {
            this.ownerGeoscape = geoscape;
            this.onDone = doneEvent;
            // Items are gathered once here, so the list reflects the geoscape as it was when the
            // screen was built.
            this.ParseItems(geoscape);
        }

        public override void Initialize() {
            Vector2 center = Helpers.GetScreenCenter();
            this.hirePos = center + new Vector2(165, 190);
            this.donePos = center + new Vector2(400, 300);
        }

        /// <summary>
        /// Collects the goodies of the human player's territories, along with
        /// the mercenaries already hired.
        /// </summary>
        private void ParseItems(GeoScape ownerGeoscape) {
            List<Goodie> goodies = new List<Goodie>();
            // Only the goodie1 slot of each human-owned territory is offered.
            for (int i = 0; i < ownerGeoscape.Territories.Length; i++) {
                if( ownerGeoscape.Territories[i].Owner != Faction.human )
                    continue;

                if (ownerGeoscape.Territories[i].goodie1 != null) {
                    // The territory index is recorded because the sort below breaks the link
                    // between list position and territory, and BuyItem needs it to clear the
                    // goodie.
                    ownerGeoscape.Territories[i].goodie1.originTerritory = i;
                    goodies.Add(ownerGeoscape.Territories[i].goodie1);
                }
            }

            this.AddExistingModes(goodies);

            //
            // Sort the goodies by Name then is-purchased
            //
            // Some have the same name, but one has been purchased. In that
            // case, purchased goes to the bottom.
            //
            goodies.Sort(delegate (Goodie p1, Goodie p2) {
                // Ties on name sort by isPurchased with false first, so of two goodies with the
                // same name the unhired one comes above the hired one.
                return (p1.Name.CompareTo(p2.Name) != 0) ?
                    p1.Name.CompareTo(p2.Name) :
                    p1.isPurchased.CompareTo(p2.isPurchased);
            });

            purchaseables = goodies.ToArray();
            purchaseablePositions = new Vector2[purchaseables.Length];

            Vector2 topleft = Helpers.GetScreenCenter();
            topleft += new Vector2(LIST_X, -200);
            // Rows stack downward from 200 pixels above centre: rows 0, 1 and 2 get y offsets of
            // -200, -136 and -72.
            for (int i = 0; i < purchaseablePositions.Length; i++) {
                purchaseablePositions[i] = new Vector2(topleft.X, topleft.Y);
                topleft.Y += ITEMHEIGHT + ITEMGAP;
            }

            //
            // Random positions & offsets for signature "poof" effect
            //
            purchaseableTransition = new float[purchaseables.Length];
            purchaseableOffset = new int[purchaseables.Length];
            for (int i = 0; i < purchaseableOffset.Length; i++) {
                purchaseableOffset[i] = Helpers.RandInt(-48, 48);
            }
            // signatureTransition starts at 0 for every item, so goodies that were already hired
            // animate their signature in after the screen opens.
            this.signatureTransition = new float[purchaseables.Length];
        }

        /// <summary>
        /// Mercenaries the player already has are listed as hired.
        /// </summary>
        private void AddExistingModes(List<Goodie> goodieList) {
            // Each control mode with an associated goodie is added with its info and squad name
            // and marked purchased, which keeps the hire area from selling it again.
            for (int i = 0; i < ownerGeoscape.player1.controlmodes.Length; i++) {
                Goodie goodie = ownerGeoscape.player1.controlmodes[i].AssociatedGoodie;
                if (goodie == null)
                    continue;

                goodie.SetInfo(ownerGeoscape.player1.controlmodes[i]);
                goodie.SetSquadName(ownerGeoscape.player1.controlmodes[i].SquadName);
                goodie.isPurchased = true;
                goodieList.Add(goodie);
            }
        }

        private void BuyItem(int index) {
            // Out-of-range indices, including -1, are ignored.
            if (index < 0 || index > this.purchaseables.Length - 1) {
                return;
            }

            int playerResources = ownerGeoscape.player1.Supplies;
            int itemCost = purchaseables[index].Cost;

            // A cost equal to the supplies is allowed: with 100 supplies an item costing 100 is
            // hired, leaving 0.
            if (itemCost > playerResources) {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                return;
            }

            Assets.screenManager.audiomanager.PlaySound("signature", Helpers.RandFloat(0.91f, 1.09f));

            // Deduct the cost
            ownerGeoscape.player1.AddSupplies(-itemCost);

            // Start the signing transition
            mercsScreenState = MercsScreenState.signing;
            // Supplies are spent now, but the goodie is only handed over by DoneSigning once
            // stateTransition reaches 1 in UpdateInput.
            stateTransition = 0;

            // Remove the goodie from its territory
            int territoryNdx = purchaseables[index].originTerritory;
            ownerGeoscape.Territories[territoryNdx].ClearGoodie();

            // The goodie stays in this list flagged as purchased, so it shows as hired rather than
            // disappearing.
            purchaseables[index].isPurchased = true;
        }

        /// <summary>
        /// When asked to name by the NameSelector, this is where it all ends up.
        /// </summary>
        private void OnSelectName(object sender, GenericArgs e) {
            if (e == null) {
                return;
            }

            if (String.IsNullOrEmpty(e.string01)) {
                return;
            }

            // Only a non-empty name reaches SetSquadName and GiveItems, and the same name goes
            // both onto the goodie and into OnPurchase.
            this.purchaseables[selectedIndex].SetSquadName(e.string01);

            this.GiveItems(e.string01);
        }

        private void GiveItems(string squadName) {
            // Both paths end here; squadName is null when DoneSigning found that no name was
            // needed.
            this.purchaseables[selectedIndex].OnPurchase(
                squadName, ownerGeoscape.player1);

            Assets.screenManager.audiomanager.PlaySound("fanfareitem");
        }

        /// <summary>
        /// The signature transition is done. We either need to supply a name to the
        /// contracted mercenaries, or finish up.
        /// </summary>
        private void DoneSigning() {
            // The goodie's RequiresNaming for player1 picks the path, and the naming path defers
            // GiveItems until the NameSelector calls OnSelectName.
            bool requiresName = purchaseables[selectedIndex].RequiresNaming(ownerGeoscape.player1);

            if (requiresName) {
                string shortname = purchaseables[selectedIndex].shortname;
                ScreenManager.AddScreen(new NameSelector(shortname, OnSelectName));
            } else {
                GiveItems(null);
            }
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager) {
            // Page and signature animations keep running even while signing blocks input.
            this.UpdateItemTransitions(elapsedTime);

            // when the signing is happening, accept no input
            if (mercsScreenState == MercsScreenState.signing) {
                // stateTransition climbs toward 1 over GAME_SIGNATURETIME. That is the duration of
                // the per-item signature animation, and both start in BuyItem, so the handover
                // lines up with the drawn signature.
                stateTransition =
                    Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime,
                    Constants.GAME_SIGNATURETIME));

                if (stateTransition >= 1.0f) {
                    // The state is reset before DoneSigning so that a new purchase can start once
                    // signing is over.
                    mercsScreenState = MercsScreenState.normal;
                    DoneSigning();
                }

                return;
            }

            // Hover is found first so that selection this frame uses the row under the mouse now;
            // the buy and done areas are checked after it.
            this.hoverIndex = this.UpdateHover(inputManager);
            this.UpdateScrolling(elapsedTime, inputManager);
            this.UpdateItemSelection(inputManager);
            this.UpdateBuyButton(inputManager);
            this.UpdateDoneButton(inputManager);
        }


        private void UpdateBuyButton(InputManager inputManager) {
            // With no selection, or with an already hired selection, the hire area is disabled,
            // including its hover highlight.
            if (this.selectedIndex < 0 ||
                this.purchaseables[this.selectedIndex].isPurchased)  {
                this.hireHover = false;
                return;
            }

            int mouseX = inputManager.MousePos.X;
            int mouseY = inputManager.MousePos.Y;
            // The bounds around hirePos are strict. With a screen centre of (640, 360), hirePos is
            // (805, 550), and a click counts for x from 681 to 929 and y from 516 to 584.
            if (mouseX > (this.hirePos.X - HIREWIDTH / 2) &&
                 mouseX < (this.hirePos.X + HIREWIDTH / 2)) {
                if (mouseY > (this.hirePos.Y - HIREHEIGHT / 2) &&
                    mouseY < (this.hirePos.Y + HIREHEIGHT / 2)) {
                    this.hireHover = true;
                    if (inputManager.MouseLeftClick) {
                        BuyItem(this.selectedIndex);
                    }
                } else {
                    this.hireHover = false;
                }
            } else {
                this.hireHover = false;
            }
        }

        private void UpdateDoneButton(InputManager inputManager) {
            int mouseX = inputManager.MousePos.X;
            int mouseY = inputManager.MousePos.Y;

            // The done area is 120 by 50 pixels, centred 400 pixels right of and 300 pixels below
            // the screen centre.
            if (mouseX > (this.donePos.X - DONEWIDTH / 2) &&
                 mouseX < (this.donePos.X + DONEWIDTH / 2)) {
                if (mouseY > (this.donePos.Y - DONEHEIGHT / 2) &&
                    mouseY < (this.donePos.Y + DONEHEIGHT / 2)) {
                    if (inputManager.MouseLeftClick) {
                        // ExitScreen is called before onDone is raised; a null handler just skips
                        // the notification.
                        this.ExitScreen();
                        if (this.onDone != null) {
                            this.onDone(this, new EventArgs());
                        }
                    }
                }
            }
        }

        private void UpdateScrolling(float elapsedTime, InputManager inputManager) {
            //
            // Scrolling transition
            //
            if (this.listTransition < 1.0f) {
                this.listTransition =
                    Helpers.Clamp(this.listTransition + Helpers.GetDelta(elapsedTime, 0.2f));
                this.listOffset = Helpers.Lerp(
                    this.listOffsetOrigin,
                    this.listOffsetTarget,
                    this.listTransition);
            }

            if (inputManager.PressHome) {
                // Home and End ask for the largest possible distance, which the clamps in ScrollUp
                // and ScrollDown turn into a jump to the top or bottom. The sums are done in
                // float, so they do not overflow int.
                this.ScrollUp(Int32.MaxValue);
            } else if (inputManager.PressEnd) {
                this.ScrollDown(Int32.MaxValue);
            }

            if (inputManager.MouseWheelDown) {
                this.ScrollDown(150);
            } else if (inputManager.MouseWheelUp) {
                this.ScrollUp(150);
            }

        }

        private void ScrollDown(int distance) {
            // baseOffset starts as minus the full list height, and a list shorter than three
            // quarters of the window does not scroll down. With VideoHeight 720, 8 rows give -512,
            // which is above -540, so nothing happens; 10 rows give -640, then -280 after adding
            // half the height, which becomes the lowest allowed target.
            int baseOffset = this.purchaseables.Length * (ITEMHEIGHT + ITEMGAP) * -1;
            if (baseOffset > (Constants.optionsData.VideoHeight * -0.75f)) {
                return;
            }

            baseOffset += (Constants.optionsData.VideoHeight / 2);

            // transition
            this.listTransition = 0;
            this.listOffsetOrigin = this.listOffset;
            this.listOffsetTarget = this.listOffset - distance;
            if (this.listOffsetTarget < baseOffset) {
                this.listOffsetTarget = baseOffset;
            }
        }

        private void ScrollUp(int distance) {
            // transition
            this.listTransition = 0;
            this.listOffsetOrigin = this.listOffset;
            this.listOffsetTarget = this.listOffset + distance;
            // Scrolling up never goes past 0, the unscrolled top.
            if (this.listOffsetTarget > 0) {
                this.listOffsetTarget = 0;
            }
        }

        private void UpdateItemSelection(InputManager inputManager) {
            if (this.hoverIndex >= 0) {
                if (inputManager.MouseLeftClick) {
                    // Clicking the selected row again changes nothing, and clicking outside every
                    // row keeps the current selection.
                    if (this.hoverIndex == this.selectedIndex) {
                        return;
                    }

                    this.selectedIndex = this.hoverIndex;
                }
            }
        }
        private void UpdateItemTransitions(float elapsedTime) {
            for (int i = 0; i < this.purchaseables.Length; i++) {
                // The selected page slides in over DESC_TRANS_ONTIME while every other page slides
                // out over DESC_TRANS_OFFTIME, so two pages can be drawn at once during a change.
                if (i == this.selectedIndex) {
                    this.purchaseableTransition[i] =
                        Helpers.Clamp(this.purchaseableTransition[i] +
                        Helpers.GetDelta(elapsedTime, DESC_TRANS_ONTIME));
                } else {
                    purchaseableTransition[i] =
                        Helpers.Clamp(this.purchaseableTransition[i] -
                        Helpers.GetDelta(elapsedTime, DESC_TRANS_OFFTIME));
                }

                if (purchaseables[i].isPurchased) {
                    this.signatureTransition[i] =
                        Helpers.Clamp(this.signatureTransition[i] +
                        Helpers.GetDelta(elapsedTime, Constants.GAME_SIGNATURETIME));
                }
            }
        }

        private int UpdateHover(InputManager inputManager) {
            //
            // Detect hover. Returns -1 for no item hovered.
            //
            int mouseX = inputManager.MousePos.X;
            int mouseY = inputManager.MousePos.Y;
            for (int i = 0; i < purchaseables.Length; i++) {
                // Rows are tested with listOffset added, as DrawListItem places them. Because the
                // bounds are strict, the row edges and the 4-pixel gap between rows hit nothing;
                // the first matching row wins.
                bool xMatched = (mouseX > purchaseablePositions[i].X &&
                    mouseX < purchaseablePositions[i].X + ITEMWIDTH);
                bool yMatched = (mouseY > purchaseablePositions[i].Y + this.listOffset &&
                    mouseY < purchaseablePositions[i].Y + ITEMHEIGHT + this.listOffset);

                if (xMatched && yMatched) {
                    return i;
                }
            }

            return -1;
        }

        private enum MercsScreenState {
            normal,     // Accepting input
            signing,    // Signature transition is taking place
        }
        private MercsScreenState mercsScreenState;
        /// <summary>
        /// Progress of the signing state, reset to 0 by BuyItem.
        /// </summary>
        private float stateTransition;


        /// <summary>
        /// Draws back to front: darkening, list, contract pages, done area, then supplies. The
        /// darkening follows the screen's own Transition.
        /// </summary>
        public override void Draw(float elapsedTime) {
            //
            // Darken the screen
            //
            Assets.screenManager.drawmanager.DrawFade(
                Helpers.fadeColor(new Color(0, 0, 0, 160), this.Transition));

            this.DrawList();
            // Every item is asked to draw its page, but only those with a transition above 0 draw
            // anything.
            for (int i = 0; i < purchaseables.Length; i++) {
                this.DrawDescription(i);
            }

            this.DrawDoneButton();
            Assets.screenManager.drawmanager.DrawSupplies(
                ownerGeoscape.player1.DisplaySupplies, this.Transition);
        }

        private void DrawDoneButton() {
            // donePos is the centre, so half the size is subtracted to get the rectangle's
            // top-left corner.
            Vector2 topleft = this.donePos + new Vector2(-DONEWIDTH / 2, -DONEHEIGHT / 2);

            Assets.screenManager.drawmanager.Draw(
                Sprites.blank,
                 topleft,
                 Color.Red,
                 0,
                 new Vector2(0, 0),
                 new Vector2(DONEWIDTH, DONEHEIGHT));
        }

        private void DrawDescription(int index) {
            if( this.purchaseableTransition[index] <= 0 )
                return;

            Vector2 center = Helpers.GetScreenCenter();

            int width = 600, height = 560;
            Vector2 topleft = center + new Vector2(-130, -310);

            // Taking the smaller of the page and screen transitions keeps the page from being
            // further in than the screen itself.
            float smoothed = Helpers.smoothstep(Math.Min(this.purchaseableTransition[index], this.Transition));

            // At smoothed 0 the page sits at the window's right edge. With VideoWidth 1280 and a
            // centre x of 640, topleft.X is 510 and slidein is 770, so the page starts at x 1280
            // and eases to 510.
            int slidein = Constants.optionsData.VideoWidth - (int)topleft.X;
            // The vertical start is this item's random offset, easing to 0 on the same curve.
            Vector2 xformOffset = new Vector2(
                Helpers.Lerp(slidein, 0, smoothed),
                Helpers.Lerp(purchaseableOffset[index], 0, smoothed));

            topleft += xformOffset;

            Assets.screenManager.drawmanager.DrawPaper(
                topleft.X, topleft.Y, width, height, Constants.PAPERCOLOR);

            Vector2 pos = topleft + new Vector2(width / 2, 325);

            //
            // If the mercenary has a name, display it. Otherwise show the
            // Goodie type's name.
            //
            String name;
            // A squad name is shown only for hired goodies; unhired ones show Name even if a squad
            // name is set.
            if (purchaseables[index].isPurchased && purchaseables[index].SquadName != null) {
                name = purchaseables[index].SquadName;
            } else {
                name = purchaseables[index].Name;
            }

            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, name, pos,
                Color.Black, 0, TextAlign.CenterTop, 0.6f);
            pos.Y += 25;

            // The item name, Mercenaries/Saboteurs/Weaponmasters
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, purchaseables[index].Description, pos,
                Color.Black, 0, TextAlign.CenterTop, 0.6f);

            Color iconColor = Color.Black;
            // Red marks an unhired goodie that costs more than current supplies, the same test
            // BuyItem uses to refuse a purchase.
            if (!purchaseables[index].isPurchased &&
                this.ownerGeoscape.player1.Supplies < purchaseables[index].Cost) {
                //
                // Show an indicator when you can't afford them
                //
                iconColor = new Color(160, 0, 0);
            }
            pos.Y += 23;

            //
            // If already hired, then say so. otherwise show how much they are worth.
            //
            if (purchaseables[index].isPurchased) {
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "HIRED", pos,
                    iconColor, 0, TextAlign.CenterTop, 0.6f);
            } else {
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "Cost:", (pos + new Vector2(-10, 0)),
                    iconColor, 0, TextAlign.RightTop, 0.6f);
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, purchaseables[index].Cost.ToString(CultureInfo.InvariantCulture), (pos + new Vector2(15, 0)),
                    iconColor, 0, TextAlign.leftTop, 0.6f);
                Vector2 iconpos = pos + new Vector2(4, 11);
                Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, iconpos, iconColor, 0, .7f);
                Assets.screenManager.drawmanager.Draw(
                    Sprites.geoscape.supplyIcon,
                    iconpos + new Vector2(0, 0),
                    Color.White, 0, 1f);
            }

            pos.Y += 45;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "IN WITNESS WHEREOF, the parties hereto have executed", (pos),
                Color.Black, 0, TextAlign.CenterTop, 0.6f);

            pos.Y += 20;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "this Contract to the Agreement for mercenary services.", (pos),
                    Color.Black, 0, TextAlign.CenterTop, 0.6f);

            // The signature line sits at the hire area's top-left and takes the page's slide
            // offset, so it moves with the page. hireHover and the item's signatureTransition
            // control how it is drawn.
            Vector2 sigpos = this.hirePos + new Vector2(-HIREWIDTH / 2, -HIREHEIGHT / 2);
            sigpos += xformOffset;
            Assets.screenManager.drawmanager.DrawSignatureLine(sigpos, this.hireHover,
                this.signatureTransition[index], this.Transition, null);
        }

        /// <summary>
        /// Shows what's available for purchase
        /// </summary>
        private void DrawList() {
            //
            // Starting position, and bounds, and drawing the background
            //
            Vector2 topleft = Helpers.GetScreenCenter();
            // The paper starts 25 pixels left of the rows and 110 pixels above the first row,
            // leaving room for the crest and titles, and scrolls with listOffset.
            topleft += new Vector2(LIST_X - 25, -310 + listOffset);

            float transitionPos = 0;
            if (this.Transition < 1.0f) {
                // While the screen transitions in, the list slides in from the left. With
                // VideoWidth 1280, offscreen is 810, so the list starts 810 pixels left of its
                // place.
                float offscreen = (Constants.optionsData.VideoWidth + LIST_X);
                float smoothed = Helpers.smoothstep(this.Transition);
                transitionPos = Helpers.Lerp(offscreen * -1, 0, smoothed);
                topleft.X += transitionPos;
            }


            int width = ITEMWIDTH + 40;
            int height = this.purchaseables.Length * (ITEMHEIGHT + ITEMGAP);
            // The paper is the row stack plus DONEWIDTH (120) extra pixels, which covers the
            // 110-pixel header above the first row.
            height += DONEWIDTH;

            Assets.screenManager.drawmanager.DrawPaper(
                topleft.X, topleft.Y, width, height, Constants.PAPERCOLOR);

            //
            // Nuevo Aires crest and title at top of List
            //
            Assets.screenManager.drawmanager.Draw(
                Sprites.menu.nuevosCrest,
                topleft + new Vector2(width / 2, 36),
                Color.White,
                 0, 0.65f);

            Assets.screenManager.drawmanager.DrawString(
                Assets.Fonts.dustismo018,
                "Nuevos Aires Private Contractors",
                topleft + new Vector2(width / 2, 55),
                Color.Black,
                0, TextAlign.CenterTop, 0.6f);

            Assets.screenManager.drawmanager.DrawString(
                Assets.Fonts.dustismoi015,
                "Hearts & Minds Division",
                topleft + new Vector2(width / 2, 78),
                Color.Black,
                0, TextAlign.CenterTop, 0.5f);

            for (int i = 0; i < this.purchaseables.Length; i++) {
                // Each row gets the same slide offset, so the rows move with the paper.
                this.DrawListItem(i, transitionPos);
            }
        }

        private void DrawListItem(int index, float transitionPos) {
            Color fontColor;

            // The selection colour wins over the hired grey, so a selected hired row is drawn in
            // RESEARCHCOLOR.
            if (selectedIndex == index) {
                // selected
                fontColor = Constants.RESEARCHCOLOR;
            } else if (purchaseables[index].isPurchased) {
                // already owned
                fontColor = new Color(112, 112, 112);
            } else {
                // default
                fontColor = Color.Black;
            }

            // far left, adjusted for scroll
            Vector2 topleft = purchaseablePositions[index] + new Vector2(0, listOffset);
            topleft.X += transitionPos;

            //
            // background. Show transparency, for purchased
            //
            Color background = (purchaseables[index].isPurchased) ?
                new Color(0, 0, 0, 32) : new Color(255, 255, 255, 64);
                Assets.screenManager.drawmanager.Draw(
                    Sprites.blank, topleft, background, 0, new Vector2(0, 0),
                    new Vector2(ITEMWIDTH, ITEMHEIGHT));

            //
            // Pulsing arrow, if hovering/selected
            //
            if (this.hoverIndex == index) {
                // The arrow is drawn at the row's left edge, turned by 3.14 radians, with its x
                // offset bobbing by Helpers.Pulse(2, 8) around -5.
                float arrowOffset = -5 + Helpers.Pulse(2, 8);
                Assets.screenManager.drawmanager.Draw(
                    Sprites.menu.arrow,
                    topleft + new Vector2(arrowOffset, ITEMHEIGHT / 2),
                    new Color(0, 0, 0, 128),
                    3.14f, 0.9f);
            }

            // CIRCLE _/ _ NAME COST_DOL
            // CIRCLE /   NAME SQUADNAME COST_DOLLA_SIGN
            //
            // Orb aka Mercenary type
            //
            Vector2 pos = topleft + new Vector2(25, ITEMHEIGHT / 2);
            // The hollow circle and the goodie's icon share a centre 25 pixels into the row and
            // take the row's text colour.
            Assets.screenManager.drawmanager.Draw(Sprites.menu.hollowCircle40, pos, fontColor, 0, 1f);

            // icon
            Assets.screenManager.drawmanager.Draw(
                purchaseables[index].iconimage,
                pos,
                fontColor, 0, 1.0f);


            //
            // Squad name, if any
            //
            Vector2 leftover = new Vector2(pos.X+23, pos.Y-14);

            // Name
            Assets.screenManager.drawmanager.DrawString(
                Assets.Fonts.din018, purchaseables[index].Name.ToUpper(),
                leftover, fontColor, 0, TextAlign.leftCenter, 0.6f);

            // The squad name goes 23 pixels below the name, which itself starts 23 pixels right of
            // the circle centre and 14 pixels above it.
            if (purchaseables[index].SquadName != null) {
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.share018, purchaseables[index].SquadName,
                       leftover + new Vector2 (0,23), fontColor, 0, TextAlign.leftCenter, 0.6f);
            }

            // Cost
            // BRING THE food to the left, so we can show if they've been hired
            leftover.X = purchaseablePositions[index].X + ITEMWIDTH-4;
            // The cost x is the unscrolled row's right edge minus 4, plus the slide offset;
            // listOffset is not needed because it only moves y.
            leftover.X += transitionPos;
            if (purchaseables[index].isPurchased) {
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, "HIRED", leftover,
                    fontColor, 0, TextAlign.RightCenter, 0.6f);
            } else {
                String costStr = purchaseables[index].Cost.ToString(CultureInfo.InvariantCulture);
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, costStr, leftover,
                        fontColor, 0, TextAlign.RightCenter, 0.6f);
                // The supply icon is placed left of the cost text by measuring the text's width in
                // the same font and scale.
                float cwidth = Assets.screenManager.drawmanager.GetStringWidth(costStr, Assets.Fonts.din018, 0.6f);
                leftover.X = leftover.X - cwidth;

                Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24,
                    leftover + new Vector2(-10, 3), fontColor, 0, .7f);
                Assets.screenManager.drawmanager.Draw(
                    Sprites.geoscape.supplyIcon,
                    leftover + new Vector2(-10, 2),
                    Color.White, 0, 1f);
            }
        }
    }
}
