/*
 * A trigger zone that turns a grounded player touching hbTouch into a rolling snowball. It forces
 * a minimum roll speed, switches the player to State_Ball_Physics and spawns an RGSnowball bound
 * to that player. Update runs the state delegate, which Start sets to State_Default.
 */
using UnityEngine;

public class RGSnowballMaker : FPBaseObject
{
    // Attributes
    public static int classID;
    public FPObjectState state;
    public FPHitBox hbTouch;
	public Sprite snowDebris;
	public AudioClip sfxSnowballForm;

    private void OnDrawGizmosSelected()
    {
        Vector3 _topLeft;
        Vector3 _bottomRight;
        _topLeft.z = 0;
        _bottomRight.z = 0;

        //draw touch boundary
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(1, 0.5f, 0, 1);

            _topLeft.x = transform.position.x + hbTouch.left;
            _bottomRight.x = transform.position.x + hbTouch.right;
            _topLeft.y = transform.position.y + hbTouch.top;
            _bottomRight.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(_topLeft, _bottomRight);

            _topLeft.x = transform.position.x + hbTouch.left;
            _bottomRight.x = transform.position.x + hbTouch.right;
            _topLeft.y = transform.position.y + hbTouch.bottom;
            _bottomRight.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(_topLeft, _bottomRight);

            _topLeft.x = transform.position.x + hbTouch.left;
            _bottomRight.x = transform.position.x + hbTouch.left;
            _topLeft.y = transform.position.y + hbTouch.top;
            _bottomRight.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(_topLeft, _bottomRight);

            _topLeft.x = transform.position.x + hbTouch.right;
            _bottomRight.x = transform.position.x + hbTouch.right;
            _topLeft.y = transform.position.y + hbTouch.top;
            _bottomRight.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(_topLeft, _bottomRight);
        }
    }

    //Start is called before the first frame update
    void Start()
    {
        state = State_Default;

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }

    //Update is called once per frame
    void Update()
    {
        // Object state
        if (state != null)
            state();
    }

    private void State_Default(){
        FPBaseObject _playerObject;
        _playerObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref _playerObject))
        {
            FPPlayer _player;
            _player = (FPPlayer)_playerObject;

            // Players already rolling are skipped so a roll gets only one snowball, and KO players
            // are ignored.
            if (_player.state == _player.State_Ball_Physics)
                continue;
            if (_player.state == _player.State_KO)
                continue;

            if (_player.onGround && FPCollision.CheckOOBB(this, hbTouch, _playerObject, _player.hbTouch))
            {
                _player.Action_StopSound();

                // Speed is pushed to at least 12 in magnitude while keeping its sign, with zero
                // counted as positive. Example: -5 becomes -12, 0 becomes 12, and 15 is unchanged.
                if (_player.groundVel >= 0 && _player.groundVel < 12)
                    _player.groundVel = 12;
                else if (_player.groundVel < 0 && _player.groundVel > -12)
                    _player.groundVel = -12;

                // The state is set before the snowball is created, since RGSnowball bursts as soon
                // as its player is not in State_Ball_Physics.
                _player.state = _player.State_Ball_Physics;

                RGSnowball _snowball;
                // The snowball starts at the player's position and follows it every frame after
                // that.
                _snowball = (RGSnowball)FPStage.CreateStageObject(RGSnowball.classID, _player.position.x, _player.position.y);
                _snowball.targetPlayer = _player;
            }
        }
    }
}
