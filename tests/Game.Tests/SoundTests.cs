/*
 * Exercises the sound and localization components on a started game. Most tests build a component
 * on an inactive canvas object, fill its fields, activate it so it starts with those values, step
 * frames and check the result through the SoundManager, the UI controls or the text. The music and
 * ambiance sources are read by field name from the SoundManager singleton, which StartGame brings
 * up at the start of each test.
 */
using System.Linq;
using ELLEDEX;
using Host;
using Polyglot;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SoundTests : GameTest
    {
        /// <summary>
        /// Read again at each access, so every assertion sees the source the singleton holds at
        /// that moment.
        /// </summary>
        static AudioSource Music => (AudioSource)Engine.Get(SoundManager.Instance, "musicSource");
        static AudioSource Ambiance => (AudioSource)Engine.Get(SoundManager.Instance, "ambianceSource");

        /// <summary>
        /// Unity defers Awake and OnEnable on an inactive object, so the caller can set the
        /// component's fields before SetActive(true) starts it.
        /// </summary>
        static T Inactive<T>(string name, out GameObject go) where T : Component
        {
            go = Build.Canvas(name).gameObject;
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        [Fact]
        public void SceneSetsItsMusicAndAmbianceAndCanStopThePrevious()
        {
            StartGame();
            var scene = Inactive<SetMusicAndAmbianceSounds>("Map", out GameObject go);
            scene.musicClipName = "Music/Sea.wav";
            scene.ambianceClipName = "Ambiance/Waves.wav";
            go.SetActive(true);
            Engine.Step(3);

            Assert.True(Music.isPlaying);
            // Clip names drop the folder and extension of the address: "Music/Sea.wav" is checked
            // as "Sea".
            Assert.Equal("Sea", Music.clip.name);
            Assert.Equal("Waves", Ambiance.clip.name);

            var quiet = Inactive<SetMusicAndAmbianceSounds>("Menu", out GameObject menu);
            // This second object sets no clips; it only stops the music and ambiance the first one
            // started.
            quiet.stopLastMusics = true;
            menu.SetActive(true);
            Engine.Step(3);
            Assert.False(Music.isPlaying);
            Assert.False(Ambiance.isPlaying);
        }

        [Fact]
        public void VolumeSliderShowsAndSavesTheMusicVolume()
        {
            StartGame();
            // Set before the slider is enabled, so the slider starts at 0.4, compared to three
            // decimals.
            SoundManager.SetMusicVolume(0.4f);
            var slider = Inactive<Slider>("Volume", out GameObject go);
            var volume = go.AddComponent<SoundUISlider>();
            volume.mutedImage = Build.Object("Muted", go.transform).AddComponent<Image>();
            go.SetActive(true);
            Engine.Step();
            Assert.Equal(0.4f, slider.value, 3);

            // The slider's change event runs at once on assignment, so no frame is stepped before
            // the checks: 0 shows the muted image, 0.7 hides it and is saved in PlayerPrefs.
            slider.value = 0f;
            Assert.Equal(0f, SoundManager.GetMusicVolume());
            Assert.True(volume.mutedImage.gameObject.activeSelf);
            slider.value = 0.7f;
            Assert.False(volume.mutedImage.gameObject.activeSelf);
            Assert.Equal(0.7f, PlayerPrefs.GetFloat("sound_manager_music_volume"), 3);
        }

        [Fact]
        public void BracketedKeysInATextAreTranslated()
        {
            StartGame();
            var text = Inactive<TextMeshProUGUI>("Label", out GameObject go);
            // Each bracketed key becomes its translation and [NEWLINE] the environment's newline;
            // the space after [NEWLINE] is not in the expected text.
            text.text = "[CAT-YES] or [CAT-NO][NEWLINE] [CAT-OK]";
            go.AddComponent<LocalizedTextMeshProCC>();
            go.SetActive(true);
            Engine.Step();

            Assert.Equal("Yes or No" + System.Environment.NewLine + "OK", text.text);

            // A later language change translates the same keys again.
            LocalizationImporter.ImportTextFileAtRuntime("fr", "Key\tEnglish\tFrench\nCAT-YES\tYes\tOui", LocalizationAssetFormat.TSV);
            // The imported table gives French only for CAT-YES, so after the switch CAT-NO and
            // CAT-OK stay English, and no frame is stepped before the check.
            Localization.Instance.SelectedLanguage = Language.French;
            Assert.Equal("Oui or No" + System.Environment.NewLine + "OK", text.text);
        }

        [Fact]
        public void LocalizedImageLoadsTheSpriteOfItsKey()
        {
            StartGame();
            var image = Inactive<Image>("Title", out GameObject go);
            var localized = go.AddComponent<LocalizedAddressableImage>();
            // key is set by name through Engine.Set; with addressablePath it gives the sprite's
            // address, checked by the sprite name "OK".
            Engine.Set(localized, "key", "CAT-OK");
            localized.addressablePath = "Underwater/Addressable_Resources/Localization/";
            go.SetActive(true);
            Engine.Step(2);

            Assert.Equal("OK", image.sprite.name);
        }

        [Fact]
        public void TitlesFollowTheDeviceLanguage()
        {
            StartGame();
            var assign = Inactive<AssignSpriteDependingOnDeviceLanguage>("Titles", out GameObject go);
            assign.imageTitleRenderer = Build.Object("Carl", go.transform).AddComponent<Image>();
            assign.tomLocalizedImage = Build.Object("Tom", go.transform).AddComponent<Image>();
            // The single entry is for English; its two names are expected as the sprite names of
            // the two images.
            assign.localizedImages = new[] { new AssignSpriteDependingOnDeviceLanguage.LocalizedImage { language = SystemLanguage.English, carlTitleName = "uk", tomTitleName = "title_uk" } };
            go.SetActive(true);
            Engine.Step();

            Assert.Equal("uk", assign.imageTitleRenderer.sprite.name);
            Assert.Equal("title_uk", assign.tomLocalizedImage.sprite.name);
        }

        [Fact]
        public void LoopSoundGlidesToItsTargetsAndPausesWhenAsked()
        {
            StartGame();
            // After two seconds the volume is expected at the 0.8 target to two decimals and the
            // pitch at 1.3 to one, so the glide has finished.
            SMLoopSound motor = SoundManager.PlayLoopSound("Underwater/Motor.wav", 0f, 1f, 0.5f, true).SetTargetValues(0.8f, 1.3f, 0.2f);
            Engine.Run(2f);

            Assert.Equal(0.8f, motor.GetVolume(), 2);
            Assert.Equal(1.3f, motor.GetPitch(), 1);
            Assert.True(motor.Source.isPlaying);
            // Clearing IsPlaying pauses the source within two frames while the loop sound stays
            // valid until StopLoopSound.
            motor.IsPlaying = false;
            Engine.Step(2);
            Assert.False(motor.Source.isPlaying);

            SoundManager.StopLoopSound(motor, false, 0.3f);
            Engine.Run(0.5f);
            Assert.False(motor.IsValid);
        }

        [Fact]
        public void SoundTestScreenFillsItsTemplateAndPlaysWhatItLoads()
        {
            StartGame();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var screen = Inactive<SoundsDebugCanvas>("SoundTest", out GameObject go);
            screen.text = Build.Object("Values", go.transform).AddComponent<TextMeshProUGUI>();
            // [_volumeMusic] is filled with 0.5 from the volume set below, [_mutedSound] with
            // False, and [time] is expected to show ***.
            screen.text.text = "music [_volumeMusic] muted [_mutedSound] time [time]";
            screen.randomSounds = new[] { "Sounds/Bubble.wav", "Sounds/Splash.wav" };
            screen.playSoundOtherwise = Build.Button("Other", go.transform);
            go.SetActive(true);
            // Set after activation but before the first step, and still shown in the text, so the
            // template is filled no earlier than that step.
            SoundManager.SetMusicVolume(0.5f);
            Engine.Step();

            Assert.Equal("music 0.5 muted False time ***", screen.text.text);
            // The other-sound button is expected to play from randomSounds; the check looks for a
            // playing source whose clip is Bubble.
            UIClick.Click(screen.playSoundOtherwise.gameObject);
            Engine.Step(2);
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "Bubble");
        }

        [Fact]
        public void AnimationBrowserPlaysEachAnimationWithItsSoundThenTheNextSkeleton()
        {
            StartGame();
            var db = Inactive<SoundAnimationsDatabase>("Browser", out GameObject go);
            db.animationsParent = Build.Object("Skeletons", go.transform).transform;
            var crab = Build.Object("Crab", db.animationsParent).AddComponent<SkeletonAnimation>();
            var info = crab.gameObject.AddComponent<SoundAnimationsSceneInfo>();
            info.groupName = "Sea";
            info.animationSounds = new[] { new SoundAnimationsSceneInfo.AnimationAndSound { animationName = "wave", soundAddress = "Sounds/Wave.wav" } };
            crab.Skeleton.Data.FindAnimation("wave");
            crab.Skeleton.Data.FindAnimation("jump");
            Build.Object("Fish", db.animationsParent).AddComponent<SkeletonAnimation>().Skeleton.Data.FindAnimation("swim");
            db.titleCanvasImage = Build.Object("Title", go.transform).AddComponent<Image>();
            db.titleCanvasText = Build.Text("TitleText", go.transform);
            db.nextAnimation = Build.Button("Next", go.transform);
            db.nextSkeleton = Build.Button("NextSkeleton", go.transform);
            db.groupNameText = Build.Text("Group", go.transform);
            db.autoPlay = true;
            db.titleCanvasTime = 0.2f;
            go.SetActive(true);
            // With autoPlay and a 0.2 second title, half a second is enough for the crab to show
            // with its group name.
            Engine.Run(0.5f);

            // The placeholder skeleton's own animation comes first, then the two the crab lists.
            Assert.Equal("animation", crab.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Equal("Sea", db.groupNameText.text);
            // Each wait allows up to three seconds; one more frame lets the Wave sound's source
            // appear.
            Assert.True(Engine.RunUntil(() => crab.AnimationState.GetCurrent(0)?.Animation.Name == "wave", 3f));
            Engine.Step();
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name == "Wave");
            Assert.True(Engine.RunUntil(() => crab.AnimationState.GetCurrent(0)?.Animation.Name == "jump", 3f));
            // Once the crab's last animation ends it is hidden and the browser moves to Fish,
            // which has no scene info, so the group text reads "missing".
            Assert.True(Engine.RunUntil(() => !crab.gameObject.activeSelf, 3f));
            Assert.Equal("missing", db.groupNameText.text);
        }
    }
}
