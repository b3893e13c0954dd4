/*
 * Removes the shot when it hits TopBorder or a bubble. A bubble hit also removes the bubble and
 * has CreateBubble split it and leave a spot.
 */
using UnityEngine;

public class Shot : MonoBehaviour {

    CreateBubble Script_CreateBubble;

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.name.Contains("Bubble"))
        {
            Destroy(col.gameObject);
            GameObject frame = GameObject.Find("Frame");
			Script_CreateBubble = frame.GetComponent<CreateBubble>();			
			// Destroy is deferred, so the bubble's name can still be read here.
			Script_CreateBubble.VerifyBubble(col.gameObject.name, transform.position, transform.rotation);
			Script_CreateBubble.SetSpot(col.gameObject.name, transform.position, transform.rotation);
			            
            Destroy(gameObject);
        }

        if (col.gameObject.name == "TopBorder")
        {
            Destroy(gameObject);
        }
    }

}
