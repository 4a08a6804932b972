/*
 * Base behaviour for UI panels that wires button clicks and pointer event triggers, adding a click
 * sound to each button handler. onButtonClick wraps the caller's action in a lambda that plays a
 * sound first, and _cb maps each button and original action to that wrapper so removeButtonClick
 * can detach the exact delegate the button holds. onTransAction adds EventTrigger entries,
 * creating the component when absent, and removeTransAction clears them all. Subclasses override
 * addListener and removeListener, called on enable and disable, and may call CheckPlaySound to
 * play a random sound on every third click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Text;

public class UIManager : MonoBehaviour {
    protected GameObject _gameObject;

    protected Transform _transform;

    protected const int SOUND_INTERVAL = 3;

    protected const int SOUND_COUNT = 10;

    // 多少次点击才播放
    protected int _clickTimes;

    /// <summary>
    /// Maps button to original action to the wrapper added to onClick; removing needs the stored
    /// wrapper because a new lambda would not match the registered one.
    /// </summary>
    private Dictionary<Button, Dictionary<UnityEngine.Events.UnityAction, UnityEngine.Events.UnityAction>> _cb = new Dictionary<Button, Dictionary<UnityEngine.Events.UnityAction, UnityEngine.Events.UnityAction>>();

    protected void onButtonClick(Button b, UnityEngine.Events.UnityAction e, string soundPath = "") {
        if (b == null) {
            return;
        }
        if (!_cb.ContainsKey(b)) {
            var temp = new Dictionary<UnityEngine.Events.UnityAction, UnityEngine.Events.UnityAction>();
            _cb[b] = temp;
        }
        var path = "";
        // A null or empty soundPath uses the common button sound, while 'none' silences the click
        // in the lambda below.
        if (string.IsNullOrEmpty(soundPath)) {
            path = "UI/button_common";
        } else {
            path = soundPath;
        }

        UnityEngine.Events.UnityAction action = () => {
            // 如果此按钮需要有自定义音效 path="none"时候屏蔽声音
            if (soundPath.CompareTo("none") != 0) {
                SoundManager.PlayOneShot(path);
            }
            if (e != null) {
                e();
            }
        };
        // Registering the same action on the same button again replaces the stored wrapper while
        // both wrappers stay on onClick, so only the newer one can later be removed here.
        _cb[b][e] = action;
        b.onClick.AddListener(action);
    }

    protected void removeButtonClick(Button b, UnityEngine.Events.UnityAction e) {
        if (b == null) {
            return;
        }
        if (!_cb.ContainsKey(b)) {
            return;
        }
        if (!_cb[b].ContainsKey(e)) {
            return;
        }

        // The wrapper stays recorded in _cb after it is detached.
        b.onClick.RemoveListener(_cb[b][e]);
    }

    protected void removeButtonAllClick(Button b) {
        if (b == null) {
            return;
        }

        // RemoveAllListeners drops only listeners added in code, not ones set in the Inspector,
        // and _cb keeps its entries.
        b.onClick.RemoveAllListeners();
    }

    protected void onTransAction(Transform btn, UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType type) {
        if (btn == null) {
            return;
        }

        EventTrigger events = btn.GetComponent<EventTrigger>();
        if (events == null) {
            events = btn.gameObject.AddComponent<EventTrigger>();
        }
        if (events.triggers == null) {
            events.triggers = new List<EventTrigger.Entry>();
        }
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(action);
        // Each call adds a new entry, so registering the same event type twice makes the action
        // run twice per event.
        events.triggers.Add(entry);
    }

    protected void removeTransAction(Transform btn) {
        if (btn == null) {
            return;
        }
        EventTrigger events = btn.GetComponent<EventTrigger>();
        if (events != null) {
            // Clears every entry on the object, including ones not added through onTransAction.
            events.triggers.Clear();
        }
    }



    protected virtual void Awake() {
        _gameObject = this.gameObject;
        _transform = transform;
    }

    protected virtual void OnEnable() {
        addListener();
    }

    protected virtual void Start() {

    }

    protected virtual void OnDisable() {
        removeListener();
    }

    protected virtual void addListener() {

    }

    protected virtual void removeListener() {

    }

    protected virtual void CheckPlaySound() {
        // 判断播放声音
        if (_clickTimes == 0) {
            var sb = new StringBuilder();
            sb.Append("common/");
            // Random.Range with int arguments excludes the upper bound, so num is 1 to
            // SOUND_COUNT, giving paths such as 'common/7'.
            var num = Random.Range(1, SOUND_COUNT + 1);
            sb.Append(num);
            SoundManager.PlayOneShot(sb.ToString());
        }
        // The counter cycles 0, 1, 2, 0, so a sound plays on the 1st, 4th, 7th call and so on.
        _clickTimes++;
        _clickTimes = (_clickTimes == SOUND_INTERVAL) ? 0 : _clickTimes;
    }

}
