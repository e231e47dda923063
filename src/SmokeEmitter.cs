/*
 * Turns on a list of emitter objects one at a time. All are disabled in Start, then a coroutine
 * enables each and waits delay before the next. The first one turns on during Start itself; with
 * delay 0.5, three emitters appear at 0, 0.5 and 1 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmokeEmitter : MonoBehaviour
{
    [SerializeField] List<GameObject> m_Emitter;
    [SerializeField] float delay;

    void Start() {
        for (int i = 0; i < m_Emitter.Count; i++) {
            m_Emitter[i].SetActive(false);
        }
        StartCoroutine(SmokeEmitterInterval());
    }

    IEnumerator SmokeEmitterInterval() {
        for (int i = 0; i < m_Emitter.Count; i++) {
            m_Emitter[i].SetActive(true);
            yield return new WaitForSeconds(delay);
        }
    }
}
