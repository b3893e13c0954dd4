/*
 * Drives the player. Each frame it resets to the middle sprite, fires a shot on Jump or left
 * click, and moves sideways by arrow keys or device tilt within x of -49 to 49, showing the left
 * or right sprite while moving. Touching a bubble ends the game: it sets CreateBubble to stopped
 * at level 1 and shows the game-over panel. Start freezes time until CreateBubble resumes it.
 */
using UnityEngine;

public class CharControll : MonoBehaviour {

	void Start () {
		// Time stays frozen until CreateBubble.Update sees game == 1 and sets the scale back to 1.
		Time.timeScale = 0;	
	}

    public CreateBubble Script_CreateBubble;
    public GameObject PanelGameOver;

	private void OnCollisionEnter (Collision col) {		
		if(col.gameObject.name.Contains("Bubble")){
			Script_CreateBubble.game = 0;
			Script_CreateBubble.level = 1;
			PanelGameOver.SetActive(true);      
		}
	}

    public GameObject Char_middle, Char_left, Char_right;
    public void StartPosition()
    {
        transform.position = new Vector3(0f, -26.19f, 0.0f);
    }

    public Rigidbody shot;
	void Update () {

        Char_left.SetActive(false);
        Char_right.SetActive(false);
        Char_middle.SetActive(true);

		if( Input.GetButtonDown( "Jump" ) || Input.GetMouseButtonDown( 0 ) ) {
			// Only one shot exists at a time, because any earlier clone is removed before the new
			// one is fired.
			if( GameObject.Find( "Shot(Clone)" ) ){
				Destroy( GameObject.Find( "Shot(Clone)" ) );	
			}
			Rigidbody shotClone = Instantiate (shot, new Vector3(transform.position.x, transform.position.y + 6, transform.position.z), transform.rotation);
			shotClone.velocity = transform.TransformDirection( new Vector3(0,80,0) );      
		}

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            if (transform.position.x > -49)
            {
                Char_middle.SetActive(false);
                Char_left.SetActive(true);
                transform.Translate(Vector3.right * -50 * Time.deltaTime);
            }
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            if (transform.position.x < 49)
            {
                Char_middle.SetActive(false);
                Char_right.SetActive(true);
                transform.Translate(Vector3.right * 50 * Time.deltaTime);
            }
        }   

        if (Input.acceleration.x < 0)
        {
            if (transform.position.x > -49)
            {
                Char_middle.SetActive(false);
                Char_left.SetActive(true);
                // Tilt speed scales with the tilt amount: an x acceleration of -0.5 moves 0.5 *
                // 200 = 100 units per second to the left.
                transform.Translate(new Vector3(Input.acceleration.x, 0, 0) * 200 * Time.deltaTime);
            }

        }
        if (Input.acceleration.x > 0)
        {
            if (transform.position.x < 49)
            {
                Char_middle.SetActive(false);
                Char_right.SetActive(true);
                transform.Translate(new Vector3(Input.acceleration.x, 0, 0) * 200 * Time.deltaTime);
            }
        }

	}


    
}
