/*
 * Drives a runner-style player that moves forward along its local X axis and turns around X from
 * slide input, but only while the level controller reports Start or Complete. Trigger contacts,
 * checked by tag, apply obstacle damage, extra lives, speed toggles, level finish, long and short
 * jumps, and coin pickups. The life count is mirrored by follower objects tagged "Follower" and
 * numbered 1 to Life, so spawning uses the new top number and damage removes the current top
 * number. Damage starts an immortal mode that a delayed Invoke turns off, and a jump keeps isJump
 * set until JumpEnd is called from outside. Reset and Revive both rebuild the followers from
 * LifeOnStart.
 */
using UnityEngine;

public class scr_PlayerLogic : MonoBehaviour
{
    public GameObject LevelController;
    public scr_PlayerInput InputScript;
    public GameObject CameraRoot;
    public GameObject Camera;
    public GameObject Mesh;
    public GameObject Particle_JumpCameraEffect;
    public int LifeOnStart = 5;
    public int LifeMax = 10;
    public int Life;
    public bool isMove;
    private bool isJump;
    private bool canTakeDamage = true;
    public float TakeDamageCoolDown = 1;
    public float RotationX;
    public float MeshRotate;
    public float speedNormal = 45;
    public float speedImmortal = 35;
    private float speed = 10;
    public bool speedBooster;
    public GameObject Follower;
    /// <summary>
    /// Rotation history with the newest rotation in slot 0, allocated in Start with LifeMax+1
    /// slots.
    /// </summary>
    public Quaternion[] LastRotation;
    public Vector3 FollowerDifPos = new Vector3(-0.25f,0,0);
    private Vector3 LastJumpPos;
    private float LastJumpRot;
    /// <summary>
    /// Coin pitch is CoinsPitchStart + CoinsPitchUp * CoinsCombo, so the third coin in a streak
    /// plays at 1 + 0.1 * 2 = 1.2.
    /// </summary>
    private float CoinsPitchStart = 1;
    private float CoinsPitchUp = 0.1f;
    private float CoinsCombo;
    private float CoinsTimer_TimeStart = 1;
    private float CoinsTimer_Time;

    void Start()
    {
        speed = speedNormal;
        // Must be allocated before Reset, which fills every slot with the current rotation.
        LastRotation = new Quaternion[LifeMax+1];
        Reset();
        Particle_JumpCameraEffect.SetActive(false);
    }

    void FixedUpdate()
    {
        CoinsTimer();

        // isMove is recomputed on every physics step from the level state, so a value set
        // elsewhere, as in Revive, lasts only until the next step.
        if (LevelController.GetComponent<scr_LevelController>().LevelState == scr_LevelController.Enum_LevelState.Start ||
            LevelController.GetComponent<scr_LevelController>().LevelState == scr_LevelController.Enum_LevelState.Complete)
        {
            isMove = true;
        }
        else
        {
            isMove = false;
        }

        if (isMove)
        {
            if (InputScript.xSlide != 0)
            {
                RotationX += InputScript.xSlide * InputScript.RotateForce;
                // Wraps once per step, for example 358 + 5 = 363 becomes 3 and -4 becomes 356;
                // exactly 360 is left as it is.
                if (RotationX > 360)
                {
                    RotationX -= 360;
                }
                if (RotationX < 0)
                {
                    RotationX = 360 + RotationX;
                }

                // Moves the tilt a fifth of the way toward the offset, so an input of 10 from a
                // tilt of 0 gives -2.
                MeshRotate = Mathf.Lerp(MeshRotate, MeshRotate - InputScript.xSlide * InputScript.RotateForce, 0.2f);
                // Dividing by the absolute value keeps the sign, so -75 clamps to -60; the guard
                // means zero is never divided.
                if (Mathf.Abs(MeshRotate) >= 60)
                {
                    MeshRotate = MeshRotate / Mathf.Abs(MeshRotate)*60;
                }
            }

            transform.Translate(speed * Time.deltaTime, 0, 0);
            transform.eulerAngles = new Vector3(RotationX, 0, 0);
            Mesh.transform.localEulerAngles = new Vector3(0, 90+MeshRotate, 0);
            // Eases the tilt back toward 0 by 5% each step after it has been applied.
            MeshRotate = Mathf.Lerp(MeshRotate, 0, 0.05f);
            SetLastRotation();
        }
    }

    void SetLastRotation()
    {
        LastRotation[0] = transform.rotation;

        // Going from high to low means each slot blends halfway toward its neighbour's value from
        // the previous step, since that neighbour is updated later; only slot 1 sees this step's
        // rotation.
        for (int i = LifeMax; i > 0; i--)
        {
            LastRotation[i] = Quaternion.Lerp(LastRotation[i-1], LastRotation[i], 0.5f);
        }
    }

    void CoinsTimer(){
        if (CoinsTimer_Time > 0){
            CoinsTimer_Time -= Time.deltaTime;
        }else{
            CoinsCombo = 0;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Obstacles, and lives below, are ignored while airborne.
        if (other.tag == "Collider" && isJump == false)
        {
            if (Life > 0)
            {
                GetComponent<scr_PlayerSoundPlay>().Play(scr_PlayerSoundPlay.Sounds.Hit);
                TakeDamage();
                Vibration.Vibrate(20);
                other.gameObject.GetComponent<scr_ColliderDestroy>().Destroy();
                StartCoroutine(Camera.GetComponent<scr_CameraShake>().Shake(0.12f, 0.15f));
            }

            // This is not an else, so a hit that drops Life from 1 to 0 restarts the level during
            // the same contact.
            if (Life <= 0)
            {
                isMove = false;
                Mesh.SetActive(false);
                LevelController.GetComponent<scr_LevelController>().RestartLevel();

                long[] pattern = { 100, 100, 150, 150, 500 };
                Vibration.Vibrate(pattern, -1);
            }
        }

        if (other.tag == "Life" && isJump == false)
        {
            other.gameObject.GetComponent<scr_LifeLogic>().setHide();
            // Life is increased first, so with 3 lives the new follower is numbered 4.
            Life++;
            SpawnFollower(Life);
        }

        if (other.tag == "SpeedChanger")
        {
            // Each SpeedChanger contact toggles the boost on or off.
            if (speedBooster == false)
            {
                ImmortalMode(true);
                speedBooster = true;
            }
            else
            {
                ImmortalMode(false);
                speedBooster = false;
            }
        }

        if (other.tag == "Finish")
        {
            CameraRoot.GetComponent<scr_CameraFollow>().isFollow = false;

            LevelController.GetComponent<scr_LevelController>().LevelState = scr_LevelController.Enum_LevelState.Complete;
            other.gameObject.GetComponent<scr_Finish>().Finish();

            if (LevelController.GetComponent<ABTest>().ABTest_Game_WithCoins == false)
            {
                // In the variant without coins the reward comes from the remaining lives, so 4
                // lives gives 40.
                LevelController.GetComponent<scr_LevelController>().RewardCount = Life*10;
            }

            long[] pattern = { 30, 30, 30, 30, 30, 30, 30, 30, 30};
            Vibration.Vibrate(pattern, -1);
        }

        if (other.tag == "Jumper" && isJump == false)
        {
            ImmortalMode(false);
            Mesh.GetComponent<Animation>().clip = Mesh.GetComponent<Animation>().GetClip("anim_PlayerJump");
            Mesh.GetComponent<Animation>().Play();

            if (LevelController.GetComponent<ABTest>().ABTest_Game_WithCoins){
                Camera.GetComponent<Animation>().clip = Camera.GetComponent<Animation>().GetClip("anim_CameraFieldOfView");
            }else{
                Camera.GetComponent<Animation>().clip = Camera.GetComponent<Animation>().GetClip("anim_CameraFieldOfView_NoCoins");
            }
            Camera.GetComponent<Animation>().Play();

            StartCoroutine(Camera.GetComponent<scr_CameraShake>().Shake(2f, 0.01f));

            isJump = true;
            Particle_JumpCameraEffect.SetActive(true);
            GetComponent<scr_PlayerSoundPlay>().Play(scr_PlayerSoundPlay.Sounds.LongJump);

            // Stored for Revive, which puts the player back at the last long jump.
            LastJumpPos = transform.position;
            LastJumpRot = RotationX;
        }

        if (other.tag == "Jumper_Short" && isJump == false)
        {
            ImmortalMode(false);
            Mesh.GetComponent<Animation>().clip = Mesh.GetComponent<Animation>().GetClip("anim_PlayerJump_Short");
            Mesh.GetComponent<Animation>().Play();

            Camera.GetComponent<Animation>().clip = Camera.GetComponent<Animation>().GetClip("anim_CameraFieldOfView_Short");
            Camera.GetComponent<Animation>().Play();

            isJump = true;
            Particle_JumpCameraEffect.SetActive(true);
            GetComponent<scr_PlayerSoundPlay>().Play(scr_PlayerSoundPlay.Sounds.ShortJump);
        }

        if (other.tag == "Coin")
        {
            other.gameObject.GetComponent<scr_Coin>().Collect(CoinsPitchStart + (CoinsPitchUp * CoinsCombo));
            // Each coin extends the combo and restarts the one-second window that CoinsTimer
            // counts down.
            CoinsCombo++;
            CoinsTimer_Time = CoinsTimer_TimeStart;
            LevelController.GetComponent<scr_LevelController>().RewardCount++;
        }
    }

    /// <summary>
    /// Called from outside to end a jump that a Jumper or Jumper_Short contact started.
    /// </summary>
    public void JumpEnd()
    {
        isJump = false;
        Particle_JumpCameraEffect.SetActive(false);
    }

    void TakeDamage()
    {
        // During immortal mode hits do nothing here, though the caller still destroys the
        // obstacle.
        if (canTakeDamage)
        {
            // Removes the follower that matches the current count before the decrement, so with
            // Life 3 follower 3 goes and Life becomes 2.
            DestroyFollower(Life);

            Vibration.Vibrate(50);
            Life--;
            // Knocks the player back by five frames' worth of forward travel.
            transform.Translate(-5*speed * Time.deltaTime, 0, 0);
            ImmortalMode(true);
            // The cooldown in seconds passes before ImmortalModeOff runs, and the player is immune
            // to damage until then.
            Invoke("ImmortalModeOff", TakeDamageCoolDown);
        }
    }

    void ImmortalModeOff()
    {
        ImmortalMode(false);
    }

    /// <summary>
    /// Links the slower speed, damage immunity and shield visibility, so one is never changed
    /// without the others.
    /// </summary>
    void ImmortalMode(bool on){
        if (on)
        {
            speed = speedImmortal;
            canTakeDamage = false;
            Mesh.GetComponent<scr_Player_Skin>().Shield.SetActive(true);
        }
        else
        {
            speed = speedNormal;
            canTakeDamage = true;
            Mesh.GetComponent<scr_Player_Skin>().Shield.SetActive(false);
        }
    }

    void SpawnFollower(int number)
    {
        GameObject Obj = Instantiate(Follower);
        // Followers trail by FollowerDifPos times their number, so follower 3 starts at an X
        // offset of -0.75.
        Obj.transform.SetPositionAndRotation(transform.position + (FollowerDifPos * number), transform.rotation);
        Obj.GetComponent<scr_FollowerLogic>().Number = number;
        Obj.GetComponent<scr_FollowerLogic>().player = gameObject;
        Obj.GetComponent<scr_FollowerLogic>().Mesh.GetComponent<Renderer>().material = Mesh.GetComponent<scr_Player_Skin>().BodyMaterial;
    }

    void DestroyFollower(int Number)
    {
        GameObject[] Followers = GameObject.FindGameObjectsWithTag("Follower");
        for (int i=0; i < Followers.Length; i++)
        {
            // Every tagged follower with the matching number is destroyed, not just the first one
            // found.
            if (Followers[i].GetComponent<scr_FollowerLogic>().Number == Number)
            {
                Destroy(Followers[i]);
            }
        }
    }

    GameObject GetFollower(int Number)
    {
        // Returns the player itself when no follower matches; setting i to the length stops the
        // search at the first match.
        GameObject GetObj = gameObject;
        GameObject[] Followers = GameObject.FindGameObjectsWithTag("Follower");
        for (int i = 0; i < Followers.Length; i++)
        {
            if (Followers[i].GetComponent<scr_FollowerLogic>().Number == Number)
            {
                GetObj = Followers[i];
                i = Followers.Length;
            }
        }

        return GetObj;
    }

    public void Reset()
    {
        Mesh.SetActive(true);

        RotationX = 0;
        transform.SetPositionAndRotation(new Vector3(0, 0, 0), new Quaternion(0,0,0,0));
        LastJumpPos = new Vector3(0, 0, 0);
        LastJumpRot = 0;
        MeshRotate = 0;
        Mesh.transform.localEulerAngles = new Vector3(0, 90 + MeshRotate, 0);
        CameraRoot.GetComponent<scr_CameraFollow>().isFollow = true;

        for (int i = 0; i < LastRotation.Length; i++)
        {
            LastRotation[i] = transform.rotation;
        }

        // Clears followers from Life down to 1 so no follower from the previous run is left before
        // respawning 1 to LifeOnStart.
        while (Life > 0)
        {
            DestroyFollower(Life);
            Life--;
        }

        Life = LifeOnStart;

        for (int i = 1; i <= Life; i++)
        {
            SpawnFollower(i);
        }
    }

    public void Revive()
    {
        // Keeps the current rotation but restores the stored RotationX, which FixedUpdate applies
        // on its next moving step.
        transform.SetPositionAndRotation(LastJumpPos, transform.rotation);
        RotationX = LastJumpRot;
        
        isMove = true;

        Mesh.SetActive(true);

        // An X of 0 is what Reset leaves when no long jump has been taken yet, and in that case
        // the long-jump animation, camera and shake are replayed.
        if (LastJumpPos.x == 0)
        {
            ImmortalMode(false);
            Mesh.GetComponent<Animation>().clip = Mesh.GetComponent<Animation>().GetClip("anim_PlayerJump");
            Mesh.GetComponent<Animation>().Play();
            Camera.GetComponent<Animation>().clip = Camera.GetComponent<Animation>().GetClip("anim_CameraFieldOfView");
            Camera.GetComponent<Animation>().Play();
            StartCoroutine(Camera.GetComponent<scr_CameraShake>().Shake(2f, 0.01f));
            isJump = true;
        }




        while (Life > 0)
        {
            DestroyFollower(Life);
            Life--;
        }


        Life = LifeOnStart;
        for (int i = 1; i <= Life; i++)
        {
            SpawnFollower(i);
        }
    }

    public void SetSkin(GameObject Skin){
        // The new skin is parented to the player before the old Mesh is destroyed, and Reset then
        // reapplies the mesh angle and respawns followers using the new skin's BodyMaterial.
        GameObject SetSkin = Instantiate(Skin);
        SetSkin.transform.SetParent(gameObject.transform);
        SetSkin.GetComponent<scr_Player_Skin>().Player = gameObject;
        Destroy(Mesh);
        Mesh = SetSkin;
        Reset();
    }
}
