/*
 * Colours and marks the map's level nodes from the saved level progress, and keeps a random idle
 * animation cycling across them. Awake resets every animator, starts the cycle, then lights the
 * unlocked nodes and greys the rest. The unlock event plays a particle on the newly unlocked node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapSceneManager : ScenesManager
{
    public List<Animator> Animators;
    public List<Material> Materials;

    private int _currentIndex = 0;

    protected override void Awake()
    {
        base.Awake();

        int levelProgress = PayContentManager.Instance.GetLevelProgress();

        for (int i = 0; i < Animators.Count; i++)
        {
            Animators[i].Play("Normal");
        }

        StartCoroutine(ShowAnim());

        int index = 0;
        // Caps the lit nodes at six. For example, progress 3 lights indices 0 to 2 and shows
        // xuanze on 0 and 1 only; progress 7 lights 0 to 5 and, through the second test, shows
        // xuanze on all six.
        int count = levelProgress > 6 ? 6 : levelProgress;
        for (; index < count; index++)
        {
            Materials[index].SetColor("_Color", Color.white);
            Transform trans = Animators[index].transform;
            if (index != count - 1
                || (levelProgress == 7
                && index == 5))
            {
                trans.Find("xuanze").gameObject.SetActive(true);
            }
            trans.Find("Tips").gameObject.SetActive(true);
        }

        Color color = new Color(0.73f, 0.73f, 0.73f);
        // Continues from count and indexes Animators by Materials position, so Animators needs at
        // least as many entries as Materials.
        for (; index < Materials.Count; index++)
        {
            Materials[index].SetColor("_Color", color);

            Transform trans = Animators[index].transform;
            trans.Find("xuanze").gameObject.SetActive(false);
            trans.Find("Tips").gameObject.SetActive(false);
        }
    }

    protected override void addListener()
    {
        EventManager.AddListener("Events.ViewEvents.ShowUnlockParticle", ShowUnlockParticle);
    }

    protected override void removeListener()
    {
        EventManager.RemoveListener("Events.ViewEvents.ShowUnlockParticle", ShowUnlockParticle);
    }

    private void ShowUnlockParticle()
    {
        int unlockProgress = PayContentManager.UnlockLevel;
        // UnlockLevel 1 plays nothing; otherwise level n plays the particle on node n-1.
        if (unlockProgress != 1)
        {
            Transform trans = Animators[unlockProgress - 1].transform;
            trans.GetComponentInChildren<ParticleSystem>().Play();
        }
    }

    private IEnumerator ShowAnim()
    {
        Animator animator = Animators[_currentIndex];
        animator.Play("Anim");
        // Integer Random.Range excludes its max, so the wait is 1 or 2 seconds. Each step is a
        // fresh coroutine, and the index wraps to 0 after the last animator.
        yield return new WaitForSeconds(Random.Range(1, 3));
        _currentIndex++;
        _currentIndex = _currentIndex >= Animators.Count ? 0 : _currentIndex;
        StartCoroutine(ShowAnim());
    }
}
