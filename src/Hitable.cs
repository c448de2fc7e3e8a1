/*
 * An obstacle that slows any Player or Rival that enters its trigger and knocks itself away. Awake
 * records the starting local pose and spawns a hitArea child once. OnEnable restores that pose and
 * zeroes the velocity, so a re-enabled object starts from its original place.
 */
using UnityEngine;

[System.Serializable]

public class Hitable : MonoBehaviour {

    Vector3 initPost;
    Quaternion initRot;
    bool runOnce;
    GUIControl guiControl;
    public float speedPenalty=0.5f;
    public int ScorePenalty=500;
    public GameObject hitArea;

    public void Awake(){
        if(!runOnce){
            runOnce=true;
            initPost = transform.localPosition;
            initRot = transform.localRotation;
            hitArea = Instantiate(hitArea)as GameObject;
            hitArea.transform.parent = transform;
            hitArea.transform.localPosition = Vector3.zero;

        }
    }

    public void OnEnable(){
        if(runOnce){
            transform.localPosition= initPost;
            transform.localRotation = initRot;
            rigidbody.velocity = Vector3.zero;
        }
    }

    public void OnTriggerEnter(Collider collider){
        if(collider.transform.root.tag == "Player" || collider.transform.root.tag == "Rival"){

          
            
            
            // The Player loses 50 score. Both kinds have their speed and root velocity multiplied
            // by speedPenalty, so the default of 0.5 halves them and a velocity of 10 becomes 5.
            if(collider.transform.root.tag == "Player"){
                ((Player)collider.transform.root.GetComponent(typeof(Player))).SubstractScore(50);
                Debug.Log("TAKE HURT PLayer");
                ((Player)collider.transform.root.GetComponent(typeof(Player))).speed=((Player)collider.transform.root.GetComponent(typeof(Player))).speed * speedPenalty;
            }else ((AI)collider.transform.root.GetComponent(typeof(AI))).speed=((AI)collider.transform.root.GetComponent(typeof(AI))).speed * speedPenalty;
           
            collider.transform.root.rigidbody.velocity=(collider.transform.root.rigidbody.velocity * speedPenalty);
            
            // The impulse points away from the hitter with random jitter and is scaled by twice
            // the hitter's already reduced speed, giving 2 × 5 = 10.
            rigidbody.AddForce((Random.insideUnitSphere+transform.position-collider.transform.position)*2*collider.transform.root.rigidbody.velocity.magnitude , ForceMode.Impulse);
        
        }
    }
}
