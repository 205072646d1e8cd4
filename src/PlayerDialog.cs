/*
 * Shows a timed sequence of materials beside a player: for each step it stays hidden for
 * delays[i], then shows materials[i] for durations[i], and it destroys itself after the last step.
 */
using UnityEngine;

public class PlayerDialog : MonoBehaviour {
    public Material[] materials;
    public float[]    durations;
    public float[]    delays;
    private float _totalTime = 0;
    private Player _player;
    private bool _flip;

	void Start ()
	{
	    
	}

    public void InitDialog(Player player, Material firstMaterial, bool flip)
    {
        _flip = flip;
        _player = player;
        GetComponent<Renderer>().enabled = false;
        materials[0] = firstMaterial;
    }
	
	void Update () {
        // The offset mirrors on both axes when flipped; InitDialog must run before the first
        // Update.
        transform.position = _player.transform.position + new Vector3(2.6f * (_flip ? -1 : 1), 0, 1.2f * (_flip ? -1 : 1));
        _totalTime += Time.deltaTime;
        float time = _totalTime;
        // E.g. delays {0.5, 0} and durations {1, 2}: hidden until 0.5 s, material 0 until 1.5 s,
        // material 1 until 3.5 s, then destroyed.
        for (int index = 0; index < durations.Length; index++)
        {
            time -= delays[index];
            if (time <= 0)
            {
                GetComponent<Renderer>().enabled = false;
                return;
            }
            time -= durations[index];
            if (time <= 0)
            {
                GetComponent<Renderer>().enabled = true;
                GetComponent<Renderer>().sharedMaterial = materials[index];
                return;
            }
        }
        GetComponent<Renderer>().enabled = false;
        Destroy(gameObject);
	}
}
