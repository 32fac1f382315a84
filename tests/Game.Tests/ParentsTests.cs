/*
 * Tests for the parents area, its arithmetic gate, popups and small UI widgets. Most tests start
 * the game, then press named objects through Click, which also runs one second so open and close
 * animations finish. The gate is answered with Calculator.Answer. The assertions read panel
 * activity, the analytics current screen, the list of opened URLs and logged events.
 */
using System.Linq;
using BRAMENEX;
using ELLEDEX;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ParentsTests : GameTest
    {
        /// <summary>
        /// Shortcuts to the parents panel, the shared popup and the calculator gate held by
        /// UIManager.
        /// </summary>
        static ForParentsMultimenu Parents => UIManager.ForParentsTools;
        static PopupPanel Popup => UIManager.Instance.PopupPanel;
        static CalculatorVerificationV2 Gate => UIManager.Instance.ParentsVerificator;

        /// <summary>
        /// Fails with the object's name if the click did not land. It then runs 1 s so tweens
        /// settle before anything is asserted.
        /// </summary>
        static void Click(string name)
        {
            Assert.True(UIClick.Click(GameObject.Find(name)), name);
            Engine.Run(1f);
        }

        /// <summary>
        /// The parents button shows the gate first, so the panel is open only after a right answer.
        /// </summary>
        void OpenParentsPanel()
        {
            StartGame();
            Click("ParentsButton");
            Calculator.Answer(right: true);
        }

        [Fact]
        public void ParentsButtonOpensThePanelOnlyAfterTheRightAnswer()
        {
            StartGame();
            Click("ParentsButton");
            // Clicking the button alone shows the gate, not the panel, and the analytics screen
            // switches to the calculator.
            Assert.False(Parents.gameObject.activeSelf);
            Assert.Equal(ScreenType.calculator_screen, GAManager.Instance.CurrentScreen);
            // Three wrong answers still leave the panel shut. A fresh click at 253 is needed to
            // bring the gate back.
            for (int i = 0; i < 3; i++) Calculator.Answer(right: false);
            Assert.False(Parents.gameObject.activeSelf);

            Click("ParentsButton");
            Calculator.Answer(right: true);

            Assert.True(Parents.gameObject.activeSelf);
            // The news tab is the one shown when the panel opens.
            Assert.True(Parents.newsMenu.menu.gameObject.activeSelf);
        }

        [Fact]
        public void ParentsMenuButtonSlidesThePanelInFromBelow()
        {
            StartGame();
            var button = Build.Button("ForParents", null);
            button.gameObject.AddComponent<OpenForParentsMenuOnClick>();
            // One step lets the new component start before the click.
            Engine.Step();
            UIClick.Click(button.gameObject);
            Engine.Run(1f);
            // The longer wait still leaves the panel below -100. It reaches y 0 only after another
            // 1.5 s, so it slides up from below.
            Calculator.Answer(right: true, wait: 1.2f);

            Assert.True(Parents.parentCanvasTween.anchoredPosition.y < -100f);
            Engine.Run(1.5f);
            Assert.Equal(0f, Parents.parentCanvasTween.anchoredPosition.y, 1);
        }

        [Fact]
        public void ParentsPanelLinksOpenTheirPages()
        {
            OpenParentsPanel();
            // Each link is pressed in turn. The opened URLs must match in the same order, one per
            // button.
            foreach (string name in new[] { "Facebook", "Contact", "Website", "PrivacyPolicy", "Youtube", "TV" }) Click(name);

            Assert.Equal(new[]
            {
                "https://www.facebook.com/ExampleStudioPage/",
                "mailto:support@studio.example?subject=FEEDBACK%3A%20Carl%20Roadworks&body=Tell%20us%20what%20we%20can%20do%20better:",
                "https://studio.example/",
                "https://studio.example/privacy.html",
                "https://www.youtube.com/user/ExampleStudio",
                "market://details?id=com.example.games.evraliotv2",
            }, Application.OpenedUrls);
            // Presses are also reported as analytics events.
            Assert.True(Logged("click_facebook") && Logged("click_website"));
        }

        [Fact]
        public void ReviewFromTheParentsPanelReturnsToItsScreenAfterARating()
        {
            OpenParentsPanel();
            Click("WriteReview");
            // Writing a review from the panel opens the rate-us popup.
            Assert.True(Popup.rateUsPanel.panel.activeInHierarchy);

            UIClick.Click(Popup.rateUsPanel.goodFeedbackButton.gameObject);
            Engine.Run(1f);

            Assert.Equal(new[] { "market://details?id=com.examplestudio.games.evralioworld" }, Application.OpenedUrls);
            // After a good rating the screen goes back to the parents panel, not the main menu.
            Assert.Equal(ScreenType.for_parents_screen, GAManager.Instance.CurrentScreen);
            Assert.True(Logged("Return Event: like"));
        }

        [Fact]
        public void WrongAnswerAsksANewQuestionAndCancelRunsTheCallersAction()
        {
            StartGame();
            bool canceled = false, good = false;
            // The success action and the cancel action are registered separately. Closing the gate
            // must run only the cancel action.
            UIManager.ParentsVerificationTools.OpenCalculator(() => good = true);
            UIManager.ParentsVerificationTools.SetOnCanceledCalculatorAction(() => canceled = true);
            Engine.Run(1f);
            // Reads the gate's private question text.
            var question = (Text)Engine.Get(Gate, "m_currentOperationText");
            // Questions look like "12 + 7 = ? ", with one space around each part and a trailing
            // space.
            Assert.Matches(@"^\d+ [+-] \d+ = \? $", question.text);
            string first = question.text;

            Calculator.Answer(right: false);
            // A wrong answer replaces the question.
            Assert.NotEqual(first, question.text);
            UIClick.Click(Gate.closeButtons[0].gameObject);
            Engine.Run(1f);

            Assert.True(canceled);
            Assert.False(good);
            Assert.False(Gate.gameObject.activeSelf);
        }

        [Fact]
        public void KeypadGatePassesOnTheRightNumber()
        {
            StartGame();
            var gate = Build.Canvas("Keypad").gameObject;
            // The gate stays inactive while its parts are built and assigned, and is enabled at
            // 350 once they are in place.
            gate.SetActive(false);
            gate.AddComponent<CanvasGroup>();
            RectTransform panel = Build.Rect("MainPanel", gate.transform);
            RectTransform keys = Build.Rect("Keys", panel);
            var buttons = Enumerable.Range(0, 10).Select(i => Build.Button("Key" + i, keys, "")).ToArray();
            // The only operation uses 25 and 8; the test below accepts 33.
            var keypad = Build.Add<CalculatorVerification>(gate,
                ("mainPanel", panel),
                ("outputText", Build.Text("Output", panel)),
                ("numbersParent", keys),
                ("undoButton", Build.Button("Undo", panel)),
                ("possibleOperations", new[] { new CalculatorVerification.Operation { firstValue = 25, secondValue = 8 } }));
            // digit is copied per loop pass so each listener adds its own number.
            for (int i = 0; i < 10; i++) { int digit = i; buttons[i].onClick.AddListener(() => keypad.AddResultValue(digit)); }
            bool passed = false;
            keypad.OnGoodAnswerCallback = () => passed = true;
            gate.SetActive(true);
            Engine.Run(0.5f);

            // Children of keys are in creation order, so child 3 is the "3" key. Entering 34
            // fails; after a 1 s pause, 33 passes, so the wrong entry does not carry over.
            UIClick.Click(keys.GetChild(3).gameObject);
            UIClick.Click(keys.GetChild(4).gameObject);
            Engine.Run(1f);
            Assert.False(passed);
            UIClick.Click(keys.GetChild(3).gameObject);
            UIClick.Click(keys.GetChild(3).gameObject);

            Assert.True(passed);
        }

        [Fact]
        public void AboutAndSettingsTabsNeedTheGateAndFullVersionOpensThePaywall()
        {
            OpenParentsPanel();
            // The about tab is also behind the gate. It stays closed until the right answer, then
            // replaces the news tab.
            UIClick.Click(Parents.aboutMenu.button.gameObject);
            Engine.Run(1f);
            Assert.False(Parents.aboutMenu.menu.gameObject.activeSelf);
            Calculator.Answer(right: true);
            Assert.True(Parents.aboutMenu.menu.gameObject.activeSelf);
            Assert.False(Parents.newsMenu.menu.gameObject.activeSelf);

            Click("GetFullVersion");

            // The full-version button closes the parents panel, opens the paywall and sets the
            // matching analytics screen.
            Assert.False(Parents.gameObject.activeSelf);
            Assert.True(UIManager.GetFullVersionTools.gameObject.activeSelf);
            Assert.Equal(ScreenType.get_full_version_screen, GAManager.Instance.CurrentScreen);
        }

        [Fact]
        public void LikeButtonRatesTheAppWithoutTheGate()
        {
            StartGame();
            // No gate here: the like button opens the rate popup with its title and bird straight
            // away.
            Click("LikeButton");
            Assert.Equal("Do you like the game?", Popup.titleInfo.text.text);
            Assert.True(Popup.titleInfo.birdAnimation.gameObject.activeInHierarchy);

            // A bad rating opens a support mail link and leaves clicked_on_rate_us at 0.
            UIClick.Click(Popup.rateUsPanel.badFeedbackButton.gameObject);
            Engine.Run(1f);
            Assert.StartsWith("mailto:support@studio.example", Application.OpenedUrls.Single());
            Assert.Equal(0, PlayerPrefs.GetInt("clicked_on_rate_us"));

            Click("LikeButton");
            // "Later" just closes the popup canvas.
            UIClick.Click(Popup.rateUsPanel.laterButton.gameObject);
            Engine.Run(1f);
            Assert.False(Popup.parentCanvas.gameObject.activeSelf);
        }

        [Fact]
        public void ResultPopupsShowTheirTextsAndTheirCloseButtonAfterASecond()
        {
            StartGame();
            UIManager.PopupTools.OpenProductRecuperated();
            // Two frames are enough for the texts. The close button becomes interactable only
            // after roughly a second (checked at 1.2 s).
            Engine.Step(2);
            Assert.Equal("Thank you!", Popup.titleInfo.text.text);
            Assert.Equal("Your purchases have been restored.", Popup.imagePlusTextPanel.text.text);
            Assert.False(Popup.cancelButtons[0].interactable);
            Engine.Run(1.2f);
            Assert.True(Popup.cancelButtons[0].interactable);

            UIManager.PopupTools.OpenProductNotRecuperated();
            Assert.Equal("Nothing to restore.", Popup.imagePlusTextPanel.text.text);
            Assert.True(Popup.imagePlusTextPanel.carlSadAnimation.gameObject.activeSelf);

            // Opening two result popups back to back leaves the second one's text showing.
            UIManager.PopupTools.OpenProductBoughtPanel();
            UIManager.PopupTools.OpenProductNotBoughtPanel();
            Assert.Equal("The purchase could not be completed.", Popup.imagePlusTextPanel.text.text);
            Engine.Run(1.2f);
            UIClick.Click(Popup.imagePlusTextPanel.shortButton.gameObject);
            Engine.Run(1f);
            Assert.False(Popup.parentCanvas.gameObject.activeSelf);
        }

        [Fact]
        public void APopupButtonRunsOnlyItsOwnPopupsAction()
        {
            StartGame();
            UIManager.PopupTools.OpenUpdateMandatoryPanel();
            UIManager.PopupTools.OpenProductBoughtPanel();
            Engine.Run(1.2f);
            // The long button belongs to the bought popup shown last, so no action from the
            // earlier update popup is expected.
            UIClick.Click(Popup.imagePlusTextPanel.longButton.gameObject);
            Assert.False(Logged("Good feedback"));
        }

        [Fact]
        public void WaitingSpinnerPulsesUntilClosedThenCallsBack()
        {
            StartGame();
            bool closed = false;
            // The spinner shows without the position canvas and pulses, so its scale is above 1
            // after a second.
            UIManager.PopupTools.OpenWaitingMango(true);
            Engine.Run(1f);
            Assert.True(Popup.waitingMango.gameObject.activeInHierarchy);
            Assert.False(Popup.positionCanvas.gameObject.activeSelf);
            Assert.True(Popup.waitingMango.transform.localScale.x > 1f);

            // The callback runs once the closing animation has finished, here within 2 s.
            UIManager.PopupTools.CloseWaitingMango(() => closed = true);
            Engine.Run(2f);

            Assert.True(closed);
            Assert.False(Popup.waitingMango.gameObject.activeSelf);
        }

        [Fact]
        public void ErrorPopupRunsItsCloseActionAndLogs()
        {
            StartGame();
            bool closed = false;
            // The passed message only goes to the log; the popup shows a general text.
            UIManager.PopupTools.OpenErrorPanel("store broke", null, () => closed = true);
            Engine.Run(1.2f);
            Assert.Equal("Something went wrong.", Popup.imagePlusTextPanel.text.text);

            // No time is run after the click, so the close action is expected to fire immediately.
            UIClick.Click(Popup.cancelButtons[0].gameObject);

            Assert.True(closed);
            Assert.True(Logged("store broke"));
        }

        [Fact]
        public void UpdatePopupSendsToTheStoreBehindTheGate()
        {
            StartGame();
            UIManager.PopupTools.OpenUpdateMandatoryPanel();
            Engine.Run(1.2f);
            // The update popup cannot be dismissed: its cancel button is hidden.
            Assert.False(Popup.cancelButtons[0].gameObject.activeSelf);

            UIClick.Click(Popup.imagePlusTextPanel.longButton.gameObject);
            Engine.Run(1f);
            // The store link waits for the gate; nothing opens before the right answer.
            Assert.Empty(Application.OpenedUrls);
            Calculator.Answer(right: true);

            Assert.Equal(new[] { "market://details?id=com.examplestudio.games.evralioworld" }, Application.OpenedUrls);
        }

        [Fact]
        public void ClosingAPanelHidesItAndCallsBack()
        {
            OpenParentsPanel();
            bool closed = false;
            Parents.onPanelClosedCallback = () => closed = true;

            UIClick.Click(Parents.closeButtons[0].gameObject);
            Engine.Run(1f);

            Assert.True(closed);
            Assert.False(Parents.gameObject.activeSelf);
            // Closing the panel sets the analytics screen back to the main menu.
            Assert.Equal(ScreenType.main_menu_screen, GAManager.Instance.CurrentScreen);
        }

        [Fact]
        public void MascotsPlayAndReactToATap()
        {
            StartGame();
            var bird = (BirdPopupAnimation)Popup.titleInfo.birdAnimation;
            // The target is set before the popup opens. After 2.5 s the bird sits within 0.01 of
            // it with its talking box grown.
            bird.targetPosition.anchoredPosition = new Vector2(50f, 60f);
            Click("LikeButton");
            Engine.Run(2.5f);
            Assert.True(Vector2.Distance(new Vector2(50f, 60f), bird.birdParent.anchoredPosition) < 0.01f);
            Assert.True(bird.talkingBox.localScale.x > 0.9f);

            // Tapping the bird moves it more than 1 unit off the target.
            UIClick.Click(bird.birdButton.gameObject);
            Engine.Run(0.5f);
            Assert.True(Vector2.Distance(new Vector2(50f, 60f), bird.birdParent.anchoredPosition) > 1f);
        }

        [Fact]
        public void SoundButtonMutesItsChannelAndShowsIt()
        {
            StartGame();
            var button = Build.Button("Music", null);
            // The button is kept inactive until the image is assigned, so the component sees it
            // when enabled.
            button.gameObject.SetActive(false);
            var sound = button.gameObject.AddComponent<SoundUIButton>();
            sound.desactivatedImage = Build.Object("Muted", button.transform).AddComponent<Image>();
            button.gameObject.SetActive(true);
            Engine.Step();
            Assert.False(sound.desactivatedImage.gameObject.activeSelf);

            // Each click toggles music mute and the muted image with it; two clicks come back to
            // the start.
            UIClick.Click(button.gameObject);
            Engine.Step();
            Assert.True(SoundManager.GetMusicMuted());
            Assert.True(sound.desactivatedImage.gameObject.activeSelf);
            UIClick.Click(button.gameObject);
            Engine.Step();
            Assert.False(SoundManager.GetMusicMuted());
            Assert.False(sound.desactivatedImage.gameObject.activeSelf);
        }

        [Fact]
        public void OfferPanelStepsItsTextsAndPictures()
        {
            StartGame();
            // The free vehicle is stored before the panel starts; the left picture is still
            // expected to begin on the default sprites.
            PlayerPrefs.SetString("free_vehicle", "bulldozer");
            var go = Build.Canvas("Offer").gameObject;
            go.SetActive(false);
            var changer = go.AddComponent<UIImagesChanger>();
            // Makes three tiny sprites named n0, n1, n2, so the asserts can tell which one is
            // shown by its name.
            Sprite[] Sprites(string n) => Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero)).Select((s, i) => { s.name = n + i; return s; }).ToArray();
            UIImagesChanger.PurchaseImage Picture(string n) => new UIImagesChanger.PurchaseImage { image = Build.Object(n, go.transform).AddComponent<Image>(), backgroundImage = Build.Object(n + "Bg", go.transform).AddComponent<Image>(), sprites = Sprites(n) };
            changer.leftImage = Picture("left");
            changer.centerImage = Picture("center");
            changer.rightImage = Picture("right");
            changer.defaultVehicleSprites = Sprites("default");
            changer.slidecircles = Enumerable.Range(0, 3).Select(i => Build.Object("Dot" + i, go.transform).AddComponent<Image>()).ToArray();
            changer.descriptionText = Build.Text("Description", go.transform);
            changer.firstDescriptionID = "CAT-YES";
            changer.secondDescriptionID = "CAT-NO";
            changer.thirdDescriptionID = "CAT-OK";
            // Pictures and texts change every 1 s with a 0.2 s fade. After 1.8 s the second
            // description ("No") and left1 are showing.
            changer.timeToUpdate = 1f;
            changer.fadeTime = 0.2f;
            go.SetActive(true);
            Engine.Step();
            Assert.Equal("default0", changer.leftImage.image.sprite.name);
            // The description keys are shown translated, so "CAT-YES" comes out as "Yes".
            Assert.Equal("Yes", changer.descriptionText.text);

            Engine.Run(1.8f);

            Assert.Equal("No", changer.descriptionText.text);
            Assert.Equal("left1", changer.leftImage.image.sprite.name);
        }

        [Fact]
        public void SmallPiecesBumpAndNameTheScreen()
        {
            StartGame();
            var bump = Build.Rect("Star", null).gameObject.AddComponent<UIBump>();
            bump.targetScale = Vector3.one * 2f;
            // The bump grows toward scale 2, passing 1.2 within 0.6 s. EndTween puts it back to 1
            // by the next frame.
            bump.StartTween();
            Engine.Run(0.6f);
            Assert.True(bump.transform.localScale.x > 1.2f);
            bump.EndTween();
            Engine.Step();
            Assert.Equal(1f, bump.transform.localScale.x);

            var button = Build.Button("Target", null);
            button.gameObject.AddComponent<SetPopupPanelTargetScreen>().newScreenName = "secondMenu";
            // One step lets the component start before the click. The click then sets the
            // analytics current screen to the configured name.
            Engine.Step();
            UIClick.Click(button.gameObject);
            Assert.Equal("secondMenu", FirebaseAnalytics.currentFirebaseScreen);
        }
    }
}
