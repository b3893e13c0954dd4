/*
 * Runs the game loop and the levels. The menu buttons clear leftover bubbles, shots or spots and
 * start, resume or leave play, and SelectLevel spawns the level's bubbles at this object's
 * position. The game field (1 for playing, 0 for paused or stopped) becomes Time.timeScale each
 * frame. When Shot pops a bubble it calls VerifyBubble and SetSpot, so the bubble splits down one
 * size and leaves a spot. Update checks once a second for remaining bubbles, raises the level when
 * none are left, and saves the highest level reached in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateBubble : MonoBehaviour
{

    public Text Text_HighScore, Text_Level;
    public GameObject PanelMainMenu, PanelPaused, PanelGameOver, PanelLevelUp;

    /// <summary>
    /// Counts consecutive once-a-second checks that found no bubbles; two in a row end the level.
    /// </summary>
    int count;
 
    public void ButtonStart()
    {
        PanelMainMenu.SetActive(false);
        PanelLevelUp.SetActive(false);
        GameObject[] Bubbles = GameObject.FindGameObjectsWithTag("Bubble"); foreach (GameObject Bubbleclone in Bubbles) { Destroy(Bubbleclone); }
        GameObject[] Shots = GameObject.FindGameObjectsWithTag("Shot"); foreach (GameObject Shotclone in Shots) { Destroy(Shotclone); }          
        game = 1;
        // SelectLevel uses the current level, which Update has raised after a level-up or
        // CharControll has reset to 1 after a game over.
        SelectLevel();       
    }

    public void ButtonResume()
    {
        PanelPaused.SetActive(false);
        game = 1;
    }

    public void ButtonMainMenu()
    {
        PanelGameOver.SetActive(false);
        PanelMainMenu.SetActive(true);
        GameObject[] Spots = GameObject.FindGameObjectsWithTag("Spot"); foreach (GameObject Spotclone in Spots) { Destroy(Spotclone); }     
    }

    public void ButtonExit()
    {
        Application.Quit();
    }

    public CharControll Script_CharControll;
    public int game, level, highscore;
    float sx, sy, speed;
    public Rigidbody Bubble1;
    public Rigidbody BlueSpot;
    public Rigidbody Bubble2;
    public Rigidbody GreenSpot;
    public Rigidbody Bubble3;
    public Rigidbody YellowSpot;
    public Rigidbody Bubble4;
    public Rigidbody OrangeSpot;
    public Rigidbody Bubble5;
    public Rigidbody RedSpot;
    public float RefreshTime;
    int bubblecount1, bubblecount2, bubblecount3, bubblecount4, bubblecount5;

    void Start()
    {
        Screen.orientation = ScreenOrientation.LandscapeRight;
        Camera.main.aspect = 5f / 3f;
        QualitySettings.antiAliasing = 2;
        level = 1;
        game = 0;
        RefreshTime = Time.time + 1f;
        // GetInt returns 0 when no Highscore key has been saved yet.
        highscore = PlayerPrefs.GetInt("Highscore");
    }
    
    public void VerifyBubble(string BubbleName, Vector3 ShotPos, Quaternion ShotRot)
    {    

        if (BubbleName == "Bubble1(Clone)") { }
        // Each larger bubble splits into two of the next smaller size, both starting at the shot's
        // position.
        if (BubbleName == "Bubble2(Clone)") { NewBubble(Bubble1, ShotPos, ShotRot); NewBubble(Bubble1, ShotPos, ShotRot); }
        if (BubbleName == "Bubble3(Clone)") { NewBubble(Bubble2, ShotPos, ShotRot); NewBubble(Bubble2, ShotPos, ShotRot); }
        if (BubbleName == "Bubble4(Clone)") { NewBubble(Bubble3, ShotPos, ShotRot); NewBubble(Bubble3, ShotPos, ShotRot); }
        if (BubbleName == "Bubble5(Clone)") { NewBubble(Bubble4, ShotPos, ShotRot); NewBubble(Bubble4, ShotPos, ShotRot); }
      

    }

    void NewBubble(Rigidbody BubbleX, Vector3 newPos, Quaternion newRot)
    {
        // int Random.Range(0, 2) returns 0 or 1, so sx and sy each pick a random sign for their
        // axis.
        sx = Random.Range(0, 2) != 0 ? 1 : -1;
        sy = Random.Range(0, 2) != 0 ? 1 : -1;
        // Speed is 3, 4 or 5 and each base component is 5 to 9, since the int Range excludes its
        // maximum. Each velocity component's magnitude therefore lies between 15 and 45.
        speed = Random.Range(3,6);
        Rigidbody BubbleClone = Instantiate(BubbleX, newPos, newRot);
        BubbleClone.velocity = new Vector3(Random.Range(5, 10) * sx, Random.Range(5, 10) * sy, 0 ) * speed;
    }

    public void SetSpot(string BubbleName, Vector3 newPos, Quaternion newRot)
    {        
        // Each bubble size leaves its own spot prefab: Bubble1 through Bubble5 map to BlueSpot
        // through RedSpot.
        if (BubbleName == "Bubble1(Clone)") { Instantiate(BlueSpot, newPos, newRot); }
        if (BubbleName == "Bubble2(Clone)") { Instantiate(GreenSpot, newPos, newRot); }
        if (BubbleName == "Bubble3(Clone)") { Instantiate(YellowSpot, newPos, newRot); }
        if (BubbleName == "Bubble4(Clone)") { Instantiate(OrangeSpot, newPos, newRot); }
        if (BubbleName == "Bubble5(Clone)") { Instantiate(RedSpot, newPos, newRot); }
        
    }

    void SelectLevel()
    {
       Script_CharControll.StartPosition();
        bubblecount1 = 0;
        bubblecount2 = 0;
        bubblecount3 = 0;
        bubblecount4 = 0;
        bubblecount5 = 0;

        // Levels 1 to 14 come from a fixed table; any level that matches nothing here leaves every
        // count at 0.
        if (level == 1) { bubblecount1 = 1; }
        if (level == 2) { bubblecount1 = 2; }
        if (level == 3) { bubblecount2 = 1; }
        if (level == 4) { bubblecount2 = 1; bubblecount1 = 1; }
        if (level == 5) { bubblecount2 = 2; }
        if (level == 6) { bubblecount3 = 1; }
        if (level == 7) { bubblecount3 = 1; bubblecount2 = 1; }
        if (level == 8) { bubblecount3 = 2; }
        if (level == 9) { bubblecount4 = 1; }
        if (level == 10) { bubblecount4 = 1; bubblecount3 = 1; }
        if (level == 11) { bubblecount4 = 2; }
        if (level == 12) { bubblecount5 = 1; }
        if (level == 13) { bubblecount5 = 1; bubblecount4 = 1; }
        if (level == 14) { bubblecount5 = 2; }
        // Beyond level 14 the level is split greedily: each size from Bubble5 down takes one less
        // than fits, and the remainder x == 3 or x == 2 becomes small bubbles. Example, level 15:
        // bubblecount5 = 2 and x = 5, then bubblecount2 = 1 and x = 3, then x == 3 adds a second
        // Bubble2 and one Bubble1.
        if (level > 14)
        {
            int x = level;
            if ((x / 5) > 1) { bubblecount5 = (x / 5) - 1; x = x - (bubblecount5 * 5); }
            if ((x / 4) > 1) { bubblecount4 = (x / 4) - 1; x = x - (bubblecount4 * 4); }
            if ((x / 3) > 1) { bubblecount3 = (x / 3) - 1; x = x - (bubblecount3 * 3); }
            if ((x / 2) > 1) { bubblecount2 = (x / 2) - 1; x = x - (bubblecount2 * 2); }
            if (x == 3) { bubblecount2++; bubblecount1 = 1; }
            if (x == 2) { bubblecount1 = 2; }
            if (x == 1) { bubblecount1 = 1; }
        }
        
        for (int i = bubblecount1; i > 0; i--){ NewBubble(Bubble1, this.transform.position, this.transform.rotation);}
        for (int i = bubblecount2; i > 0; i--){ NewBubble(Bubble2, this.transform.position, this.transform.rotation);}
        for (int i = bubblecount3; i > 0; i--){ NewBubble(Bubble3, this.transform.position, this.transform.rotation);}
        for (int i = bubblecount4; i > 0; i--){ NewBubble(Bubble4, this.transform.position, this.transform.rotation);}
        for (int i = bubblecount5; i > 0; i--){ NewBubble(Bubble5, this.transform.position, this.transform.rotation);}
       
    }

    void Update()
    {

        // Cancel pauses only during play; ButtonResume restores game = 1.
        if (Input.GetButtonDown("Cancel"))
        {
            if( game == 1 ) {
                PanelPaused.SetActive( true );
                game = 0;
            }
        }

        if(game == 0){
            // While stopped, the level and high-score labels are refreshed, and a new highest
            // level is saved.
            Text_Level.text = "" + level;
            Text_HighScore.text = "" + highscore;
            if (level > highscore) {
                highscore = level;
                PlayerPrefs.SetInt("Highscore", highscore);
            }
        }

        if (game == 0){
			Time.timeScale = 0;	
		}else{
			Time.timeScale = 1;	
		}      

        // A level ends after two consecutive checks, one second apart, find no bubble clone; any
        // bubble found resets the count.
        if (Time.time > RefreshTime && game == 1 && count < 3) {
            if (GameObject.Find("Bubble1(Clone)") || GameObject.Find("Bubble2(Clone)") || GameObject.Find("Bubble3(Clone)") || GameObject.Find("Bubble4(Clone)") || GameObject.Find("Bubble5(Clone)")){
                count = 0;
            }else{
                count++;
            }
            RefreshTime = Time.time + 1f;

            if (count == 2){          
                level++;
                count = 0;
                // Setting game to 0 freezes time on the next frame; ButtonStart later hides the
                // level-up panel and spawns the raised level.
                game = 0;
                PanelLevelUp.SetActive(true);
            }
        }

    }



}
