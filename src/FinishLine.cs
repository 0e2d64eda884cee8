/*
 * Reports a level win once, when the player's collider enters this trigger; ResetFinishLine
 * re-arms it for another win.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour {

    private bool isFinishActive = true;

    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("PlayerCollider") && isFinishActive)
        {
            isFinishActive = false;
            GamePlayController.SharedInstance.OnGameWin();
        }
    }

    public void ResetFinishLine()
    {
        isFinishActive = true;
    }
}
