/*
 * A MonoBehaviour whose Start and Update have empty bodies.
 */
using UnityEngine;

public class PlayerHighlight : MonoBehaviour {
    void Start () {
	
    }
	
    void Update () {
	
    }
}
