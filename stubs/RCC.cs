// Stand-in for the RCC car-physics asset: the on-screen controls' pressed state and the camera that follows
// the player's car.
using UnityEngine;

public class RCC_UIController : MonoBehaviour
{
    public bool pressing;
}

public class RCC_Camera : MonoBehaviour
{
    public GameObject playerCar;

    public void SetPlayerCar(GameObject player)
    {
        playerCar = player;
        Debug.Log("[camera] following " + player.name);
    }
}
