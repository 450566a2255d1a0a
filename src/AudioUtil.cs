/*
 * MonoBehaviour whose Start and Update callbacks are both empty.
 */
using UnityEngine;

public class AudioUtil : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
