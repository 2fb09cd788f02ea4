/*
 * Ends the run when the rider touches anything lethal. It ignores pickups, tutorial and stopper
 * objects, the finish line and the player's own layers. Water hits count as drowning, and the
 * splash effect is moved to the water surface and restarted. Any other lethal contact counts as a
 * crash. After the first lethal hit, the controller is told the rider is dead and this component
 * removes itself.
 */
using UnityEngine;

public class DeadTrigger : MonoBehaviour 
{
    /// <summary>
    /// Set after the first lethal hit so later contacts in the same frame are ignored.
    /// </summary>
    private bool isDead = false;

    void Start()
    {
        // Kept enabled and set as a trigger so OnTriggerEnter fires instead of a physical
        // collision.
        this.transform.collider.enabled = true;
        this.transform.collider.isTrigger = true;

    }

    void OnTriggerEnter(Collider collision)
	{
        if (isDead == true)
        { return; }

        // Skips the hit if the game is already lost, so Lose is not called twice.
        if (GameManager.instance.isDead == true)
        {
            return;
        }

        // A contact is lethal only if it matches none of these tags, the finish line name or the
        // layers.
        if (collision.tag != "Coin" && 
                collision.tag != "Gas" && 
                collision.tag != "Diamond" && 
                collision.tag != "Stopper" && 
                collision.tag != "Tutorial" && 
                collision.name != "FinishLine" &&
                collision.gameObject.layer != LayerMask.NameToLayer("Rider") &&
                collision.gameObject.layer != LayerMask.NameToLayer("Vehicle") &&
                collision.gameObject.layer != LayerMask.NameToLayer("GUI") &&
                collision.gameObject.layer != LayerMask.NameToLayer("Wheel")
            )
        {
            Debug.Log(collision.name);

            if (collision.name == "waterMiddle" || collision.name == "waterTop")
            {
                GameManager.instance.Lose(GameManager.LoseState.Drown);

                // place the water splash at the water surface below the rider

                Transform splash = GameManager.instance.waterSplash;

                Vector3 pos = this.transform.position;
                // Keeps the rider's x and z but uses the water's y: a rider at (5, 3, 0) over
                // water at y 0 gets the splash at (5, 0, 0).
                pos.y = collision.transform.position.y;
                splash.transform.position = pos;

                foreach (var ps in splash.GetComponentsInChildren<ParticleSystem>())
				{
					// Stopping first makes Play restart each particle system from the beginning,
					// even if it is still playing.
					ps.Stop();
					ps.Play();
				}
            }
            else
            {
                GameManager.instance.Lose(GameManager.LoseState.Crash);
            }

            Debug.Log(this.transform);
            Debug.Log(this.transform.root);
            Debug.Log(this.transform.root.GetComponent<Motorcycle_Controller>());
            
            GameManager.instance.GetMotorcyleController().Dead();
            this.transform.GetComponent<DeadTrigger>().enabled = false;
            // Destroy takes effect at the end of the frame, so the lines below still run.
            Destroy(this.transform.GetComponent<DeadTrigger>());
            // With the trigger switched off, the collider collides physically again.
            this.transform.collider.isTrigger = false;

            isDead = true;
        }
        
    }



}
