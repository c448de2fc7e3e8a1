// Stand-in for the SmoothFollow camera script of Unity's Standard Assets: each LateUpdate it eases
// its camera to a point behind and above the target and turns it toward the target.
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
    public Transform target;

    public float distance = 10f;

    public float height = 5f;

    public float damping = 3f;

    void LateUpdate()
    {
        if (!target)
        {
            return;
        }
        Vector3 wanted = target.position - Quaternion.Euler(0f, target.eulerAngles.y, 0f) * new Vector3(0f, 0f, distance);
        wanted.y = target.position.y + height;
        Vector3 position = transform.position;
        float t = Time.deltaTime * damping;
        position.x = Mathf.Lerp(position.x, wanted.x, t);
        position.y = Mathf.Lerp(position.y, wanted.y, t);
        position.z = Mathf.Lerp(position.z, wanted.z, t);
        transform.position = position;
        Vector3 look = target.position - position;
        float across = new Vector3(look.x, 0f, look.z).magnitude;
        transform.eulerAngles = new Vector3(-Mathf.Atan2(look.y, across) * Mathf.Rad2Deg, Mathf.Atan2(look.x, look.z) * Mathf.Rad2Deg, 0f);
    }
}
