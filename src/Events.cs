/*
 * String keys for the event system, grouped into nested classes for UI, view and sound messages.
 * Each value spells out its own group and name, so most constants are unique across groups. For
 * example, UIEvents.Pause and ViewEvents.Pause are different keys. BaseTool passes
 * SoundEvents.StopContinuousSound to EventManager.TriggerEvent together with a clip name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Events
{
    /// <summary>
    /// Keys for interface panels and widgets, such as showing or hiding UI, score and time display,
    /// pause and pop-ups, and pen or canvas painting settings.
    /// </summary>
    public class UIEvents
    {
		public const string BeginShow = "Events.UIEvents.BeginShow";
		public const string ShowPlay = "Events.UIEvents.ShowPlay";
		public const string ShowComic = "Events.UIEvents.ShowComic";
        public const string GenerateSelectPanel = "Events.UIEvents.GenerateSelectPanel";

		public const string SetMakeUpToolSprite = "Events.UIEvents.SetMakeUpToolSprite";
		public const string HandleMask = "Events.UIEvents.HandleMask";
		public const string ShowUI = "Events.UIEvents.ShowUI";
		public const string UnlockAll = "Events.UIEvents.UnlockAll";
		public const string MovePen = "Events.UIEvents.MovePen";
		public const string ResetStrings = "Events.UIEvents.ResetStrings";
		public const string PlayClothPiecesParticle = "Events.UIEvents.PlayClothPiecesParticle";
		public const string MoveCloth1Strings = "Events.UIEvents.MoveCloth1Strings";
		public const string HandleZoomAnim = "Events.UIEvents.HandleZoomAnim";
		public const string HandleRotateAnim = "Events.UIEvents.HandleRotateAnim";
		public const string Move2ndPanel = "Events.UIEvents.Move2ndPanel";

		public const string HideUI = "Events.UIEvents.HideUI";
		public const string PreStart = "Events.UIEvents.PreStart";
		public const string ShowLevel = "Events.UIEvents.ShowLevel";
		public const string BeginCountDown = "Events.UIEvents.BeginCountDown";
		public const string SetScore = "Events.UIEvents.SetScore";
		public const string SetTime = "Events.UIEvents.SetTime";
		public const string ShowPause = "Events.UIEvents.ShowPause";
		public const string ShowPopUp = "Events.UIEvents.ShowPopUp";
		public const string Pause = "Events.UIEvents.Pause";
		public const string ShowSideBar = "Events.UIEvents.ShowSideBar";
		public const string SetPenSprite = "Events.UIEvents.SetPenSprite";
		public const string SetRenderTexturePainter = "Events.UIEvents.SetRenderTexturePainter";
		public const string SetCanvasColor = "Events.UIEvents.SetCanvasColor";
	}
    /// <summary>
    /// Keys for scene content, such as character and makeup resets, step changes, crafting actions,
    /// saving results, and game flow such as pause, resume and replay.
    /// </summary>
    public class ViewEvents
    {
		public const string ShowGirls = "Events.ViewEvents.ShowGirls";
		public const string ShowTalkingAnim = "Events.ViewEvents.ShowTalkingAnim";
		public const string ChooseFirstType = "Events.ViewEvents.ChooseFirstType";
		public const string ChooseSecondType = "Events.ViewEvents.ChooseSecondType";
		public const string ShowDora = "Events.ViewEvents.ShowDora";
		public const string ShowUnlockParticle = "Events.ViewEvents.ShowUnlockParticle";
		public const string GetCurrentRenderTexturePainter = "Events.ViewEvents.GetCurrentRenderTexturePainter";
		public const string ResetRenderTexturePainter = "Events.ViewEvents.ResetRenderTexturePainter";
		public const string ResetCharacterMakeUp = "Events.ViewEvents.ResetCharacterMakeUp";
		public const string HideRightEarring = "Events.ViewEvents.HideRightEarring";
		public const string SetDoraEyeState = "Events.ViewEvents.SetDoraEyeState";
		public const string ResetBrow = "Events.ViewEvents.ResetBrow";
		public const string SaveMainCharacter = "Events.ViewEvents.SaveMainCharacter";
		public const string ResetCharacterDressUp = "Events.ViewEvents.ResetCharacterDressUp";

		/// <summary>
		/// The value is the same string as UIEvents.PreStart, so both constants name one key.
		/// </summary>
		public const string PreStart = "Events.UIEvents.PreStart";
		public const string ChangeStep = "Events.ViewEvents.ChangeStep";
		public const string ChangeSubStep = "Events.ViewEvents.ChangeSubStep";
		public const string ReachMaxPos = "Events.ViewEvents.ReachMaxPos";
		public const string ShowNextGuide = "Events.ViewEvents.ShowNextGuide";
		public const string CutCloth = "Events.ViewEvents.CutCloth";
		public const string FillCotton = "Events.ViewEvents.FillCotton";
		public const string MendCloth = "Events.ViewEvents.MendCloth";
		public const string ResetPillow = "Events.ViewEvents.ResetPillow";
		public const string SavePillow = "Events.ViewEvents.SavePillow";

		/// <summary>
		/// Unlike its neighbours, this name starts with a lower-case letter, and the string value
		/// follows it exactly.
		/// </summary>
		public const string doneDesign = "Events.ViewEvents.doneDesign";
		public const string ResetPartyDecoration = "Events.ViewEvents.ResetPartyDecoration";
		public const string ZoomOutViewZone = "Events.ViewEvents.ZoomOutViewZone";
		public const string SaveDecoration = "Events.ViewEvents.SaveDecoration";

		public const string ResetGame = "Events.ViewEvents.ResetGame";
		public const string Resume = "Events.ViewEvents.Resume";
		public const string Pause = "Events.ViewEvents.Pause";
		public const string BeginCountDown = "Events.ViewEvents.BeginCountDown";
		public const string Replay = "Events.ViewEvents.Replay";
		public const string ZoomOut = "Events.ViewEvents.ZoomOut";
		public const string ResetFacePaint = "Events.ViewEvents.ResetFacePaint";
	}
    /// <summary>
    /// Keys for the audio side, covering mute, title clips, stopping looped sounds and specific
    /// effects.
    /// </summary>
    public class SoundEvents
    {
        public const string MuteSound = "Events.SoundEvents.MuteSound";
        public const string PlayTitleClip = "Events.SoundEvents.PlayTitleClip";
        /// <summary>
        /// BaseTool sends this with the looping clip's name when a drag ends.
        /// </summary>
        public const string StopContinuousSound = "Events.SoundEvents.StopContinuousSound";
        public const string PlayNeedleSound = "Events.SoundEvents.PlayNeedleSound";
        public const string PlayRandomWhisper = "Events.SoundEvents.PlayRandomWhisper";
        public const string CheckPlaySound = "Events.SoundEvents.CheckPlaySound";
	}
}
