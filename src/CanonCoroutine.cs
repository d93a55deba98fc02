/*
 * Hosts coroutines for the cannon feedback, which is not a MonoBehaviour. After a delay, each
 * plays the warning object's Timer animation from a set frame and speed: time 31 at speed 90, or
 * time 111 at speed 40. These match the start and pause values named in CanonFeedback.
 */
using UnityEngine;
using System.Collections;

public class CanonCoroutine : MonoBehaviour {
    public void Start() {

    }

    IEnumerator Coroutine(float time, GameObject warningObject) {
        yield return new WaitForSeconds(time);
        warningObject.animation["Timer"].time = 31;
        warningObject.animation["Timer"].speed = 90;
        warningObject.animation.Play("Timer");
    }

    public void LaunchCoroutine(float time, GameObject warningObject) {
        StartCoroutine(Coroutine(time, warningObject));
    }

    public IEnumerator StopPauseCoroutine(float time, GameObject warningObject) {
        yield return new WaitForSeconds(time);
        warningObject.animation["Timer"].time = 111;
        warningObject.animation["Timer"].speed = 40;
        warningObject.animation.Play("Timer");
    }

    public void StopPause(float time, GameObject warningObject) {
        StartCoroutine(StopPauseCoroutine(time, warningObject));
    }
}
