/*
 * Base behaviour for a scene's root object: on Awake it finds an optional 'BeginAnim' child
 * holding a talking character and speech bubble, starts the scene's background music and sets up
 * the player character. InitMainCharacter keeps one persistent template character in DataManager:
 * the first scene to run detaches and hides its own 'Dora' as the template and makes a working
 * copy, while later scenes other than Map replace their placeholder with a new copy.
 * ShowTalkingAnim and HandleAnim run the intro: move the speaker in, play a line and animation,
 * wait for the breathing state, then move back and raise UI events. Subclasses override
 * addListener and removeListener, tied to enable and disable.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ScenesManager : MonoBehaviour {
    protected GameObject _gameObject;

    protected Transform _transform;

    public AudioClip BGMusic;
    public AudioClip Sentence1;
    public AudioClip Sentence2;

    [HideInInspector]
    public Transform CurrentCharacter;

    protected Transform BeginAnim;
    protected Transform TalkingDora;
    protected Transform TalkingDoraPos;
    protected SpriteSlice9 ChatBG;
    protected TextMesh Sentence;
    protected Vector3 OriginPos;

    protected virtual void Awake() {
        _gameObject = this.gameObject;
        _transform = transform;

        BeginAnim = _transform.Find("BeginAnim");
        // All four references stay null in scenes without BeginAnim; ShowTalkingAnim checks
        // TalkingDora before using them.
        if (BeginAnim != null) {
            TalkingDora = BeginAnim.Find("TalkingDora");
            TalkingDoraPos = BeginAnim.Find("TalkingPos");
            ChatBG = BeginAnim.Find("Words/chatBG").GetComponent<SpriteSlice9>();
            Sentence = BeginAnim.Find("Words/Text").GetComponent<TextMesh>();
        }
        // PlayBGMusic ignores a clip whose name matches the one already playing, so scenes that
        // share music do not restart it.
        SoundManager.PlayBGMusic(BGMusic);
        InitMainCharacter();
    }

    protected virtual void InitMainCharacter() {
        var OriginCharacter = _transform.Find("Character/Pos1/Dora");
        if (OriginCharacter != null) {
            // With no main character yet, this scene's 'Dora' becomes the template: detached,
            // hidden and kept across scene loads, with MainCharacter set to a clone of it.
            if (DataManager.Instance.MainCharacter == null) {
                DataManager.Instance.OriginCharacter = OriginCharacter;
                CurrentCharacter = DataManager.Instance.MainCharacter = Instantiate(OriginCharacter);
                // Unparenting is needed because DontDestroyOnLoad only applies to root objects.
                OriginCharacter.SetParent(null);
                OriginCharacter.gameObject.SetActive(false);
                DontDestroyOnLoad(OriginCharacter);
                DataManager.Instance.Duplication.Add(CurrentCharacter);
                DataManager.Instance.InitCharParts();
            } else {
                // In the Map scene the placeholder 'Dora' is left as is and CurrentCharacter is
                // not assigned here.
                if (LoadingManager.CurrentScenes != Scenes.Map) {
                    CurrentCharacter = Instantiate(DataManager.Instance.MainCharacter);
                    DataManager.Instance.Duplication.Add(CurrentCharacter);
                    CurrentCharacter.SetParent(OriginCharacter.parent);
                    // The clone takes the placeholder's parent, sits 10 units to the right of that
                    // parent's origin at unit scale, and then the placeholder is destroyed.
                    CurrentCharacter.localPosition = Vector3.right * 10;
                    CurrentCharacter.localScale = Vector3.one;
                    CurrentCharacter.gameObject.SetActive(true);
                    DataManager.Instance.InitCharParts(CurrentCharacter);
                    Destroy(OriginCharacter.gameObject);
                }
            }
        }
    }

    protected virtual void Start() {

    }

    protected virtual void OnEnable() {
        addListener();
    }

    protected virtual void OnDisable() {
        removeListener();
    }

    protected virtual void addListener() {

    }

    protected virtual void removeListener() {

    }

    protected virtual void ShowTalkingAnim(string anim, float delay, System.Action begin = null, System.Action done = null) {
        if (TalkingDora == null) {
            Logger.Error("This is no dora is speaking");
            return;
        }
        TalkingDora.gameObject.SetActive(true);
        // The bubble starts at zero scale and grows to full size only once the speaker has
        // arrived.
        Sentence.transform.parent.localScale = Vector3.zero;
        Sentence.transform.parent.gameObject.SetActive(true);
        // Saved so HandleAnim can move the speaker back to where it started.
        OriginPos = TalkingDora.localPosition;
        // The mask event is raised with true here and with false when HandleAnim finishes,
        // bracketing the whole animation.
        EventManager.TriggerEvent("Events.UIEvents.HandleMask", true);
        TalkingDora.DOLocalMove(TalkingDoraPos.localPosition, 1.0f).SetEase(Ease.OutBack).OnComplete(() => {
            SoundManager.PlayOneShot(Sentence1);
            TalkingDora.GetComponent<Animator>().Play(anim);
            if (begin != null) {
                begin();
            }
            StartCoroutine(HandleAnim(delay, done));
            Sentence.transform.parent.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        });
    }

    protected IEnumerator HandleAnim(float delay, System.Action done) {
        // The fixed delay lets the talking clip start before polling; the loop then checks every
        // half second until layer 0 is back in 'dora_breath', and the bubble stays up until then.
        yield return new WaitForSeconds(delay);
        var animator = TalkingDora.GetComponent<Animator>();
        int hash = Animator.StringToHash("dora_breath");
        while (true) {
            var info = animator.GetCurrentAnimatorStateInfo(0);
            if (info.shortNameHash == hash) {
                break;
            } else {
                yield return new WaitForSeconds(0.5f);
            }
        }
        Sentence.transform.parent.DOScale(0, 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
            Sentence.transform.parent.gameObject.SetActive(false);
        });
        // Runs at the same time as the bubble shrinking; the UI events and the done callback fire
        // when this 0.5 second move completes.
        TalkingDora.DOLocalMove(OriginPos, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
            EventManager.TriggerEvent("Events.UIEvents.HandleMask", false);
            EventManager.TriggerEvent("Events.UIEvents.ShowUI");
            TalkingDora.gameObject.SetActive(false);
            if (done != null) {
                done();
            }
        });
    }

}
