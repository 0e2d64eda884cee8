using UnityEngine;

public class ArrowDirection : MonoBehaviour {

	Transform m_target;

    public void SetTarget(Transform pTarget)
    {
        m_target = pTarget;
    }
	

	// Update is called once per frame
	void Update () {
		if (m_target)
        {
                transform.LookAt(m_target);
        }
	}
}
