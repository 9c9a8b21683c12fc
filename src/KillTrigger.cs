using UnityEngine;

public class KillTrigger : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        PlayerController thisPlayer = GetComponentInParent<PlayerController>();
        PlayerController otherPlayer = other.GetComponent<PlayerController>();

        // The weapon's own owner is excluded so a player can't knock themselves out.
        if (otherPlayer != null && thisPlayer != null && otherPlayer != thisPlayer) //Dont worry about other
        {
            otherPlayer.TakeDamage();                                              //Damaging yourself and only other players should die.
        }
    }
}
