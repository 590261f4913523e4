// Moving on foot, controlling the camera, and the game manager's static lookups.
using UnityEngine;
using Xunit;

public class MovementTests
{
    static Player InGame()
    {
        Play.Boot();
        Play.CreateCharacter("Runner");
        Player _player = Play.EnterWorld(0);
        Play.Until(() => !_player._bufferingStatus, 500, "the player's status buffer");
        return _player;
    }

    static void Tap(KeyCode _key)
    {
        StandIn.SetKey(_key, true);
        Play.Frames(1);
        StandIn.SetKey(_key, false);
    }

    [Fact]
    public void Move_Jump_Dash_FromKeys()
    {
        Player _player = InGame();
        PlayerMove _move = _player.GetComponent<PlayerMove>();
        Vector3 _start = _player.transform.position;

        // walk forward (camera faces +z)
        StandIn.SetKey(KeyCode.W, true);
        Play.Frames(20);
        Assert.Equal(MovementAction.MOVE, _move._currentMovementAction);
        Assert.True(_player.transform.position.z - _start.z > 5f);
        Assert.Equal(_start.y, _player.transform.position.y, 3); // stays on the ground
        StandIn.SetKey(KeyCode.W, false);
        Play.Frames(2);
        Assert.Equal(MovementAction.IDLE, _move._currentMovementAction);

        // jump, then double jump in the air, then land
        float _ground = _player.transform.position.y;
        Tap(KeyCode.Space);
        Assert.Equal(MovementAction.JUMP, _move._currentMovementAction);
        Play.Frames(10);
        Assert.True(_player.transform.position.y > _ground + 1f);
        Tap(KeyCode.Space);
        Assert.Equal(2, _move._currentJumps);
        Play.Until(() => _move._currentMovementAction == MovementAction.IDLE, 500, "landing");
        Assert.Equal(_ground, _player.transform.position.y, 3);
        Assert.Equal(0, _move._currentJumps);

        // dash right: a burst along the input that costs stamina
        StatusEntity _status = _player.GetComponent<StatusEntity>();
        int _stamina = _status._currentStamina;
        float _x = _player.transform.position.x;
        StandIn.SetKey(KeyCode.D, true);
        Play.Frames(2);
        Tap(KeyCode.E);
        Assert.Equal(MovementAction.DASH, _move._currentMovementAction);
        Play.Frames(3);
        StandIn.SetKey(KeyCode.D, false);
        Assert.True(_player.transform.position.x - _x > 5f);
        Assert.True(_status._currentStamina < _stamina);
        Play.Until(() => _move._currentMovementAction != MovementAction.DASH, 200, "the dash to end");
        Assert.InRange(_player.transform.position.x - _x, 20f, 100f); // a short burst (about three walking steps a frame for half a second), not a flight across the map

        // climb the hub's rope: physics calls the player's OnTriggerEnter with the rope's collider, W climbs,
        // and at the top the end cap's OnTriggerStay (physics again) jumps the climber off
        PlayerClimbing _climb = _player.GetComponent<PlayerClimbing>();
        Collider _rope = System.Array.Find(Object.FindObjectsOfType<Collider>(), c => c.gameObject.layer == LayerMask.NameToLayer("Rope") && !c.GetComponent<LadderEndCap>());
        Play.Until(() => _move._currentMovementAction == MovementAction.IDLE, 200, "standing still");
        _player.transform.position = _rope.transform.position + new Vector3(0f, 0f, -0.5f);
        _player.gameObject.SendMessage("OnTriggerEnter", _rope);
        Assert.True(_climb._isClimbing && _climb._onRope);
        float _bottom = _player.transform.position.y;
        StandIn.SetKey(KeyCode.W, true);
        Play.Frames(30);
        Assert.Equal(MovementAction.CLIMB, _move._currentMovementAction);
        Assert.True(_player.transform.position.y > _bottom + 3f);
        LadderEndCap _top = _rope.GetComponentInChildren<LadderEndCap>(true);
        Assert.True(_top.gameObject.activeSelf); // the top cap is on while climbing up
        _top.gameObject.SendMessage("OnTriggerStay", _player.GetComponent<Collider>());
        StandIn.SetKey(KeyCode.W, false);
        Assert.False(_climb._isClimbing);
        Play.Until(() => _move._currentMovementAction == MovementAction.IDLE, 500, "landing off the rope");
        // climbing again and leaving through the end cap (physics calls the player's OnTriggerExit with the cap's collider) jumps off too, and the caps go off
        _player.transform.position = _rope.transform.position + new Vector3(0f, 0f, -0.5f);
        _player.gameObject.SendMessage("OnTriggerEnter", _rope);
        StandIn.SetKey(KeyCode.W, true);
        Play.Frames(30);
        StandIn.SetKey(KeyCode.W, false);
        Assert.True(_top.gameObject.activeSelf);
        _player.gameObject.SendMessage("OnTriggerExit", _top.GetComponent<Collider>());
        Assert.False(_climb._isClimbing);
        Assert.False(_top.gameObject.activeSelf);
        Play.Until(() => _move._currentMovementAction == MovementAction.IDLE, 500, "landing off the rope");

        // swim in the hub's pool: physics calls the player's water trigger (OnTriggerStay) while inside; in water the jumps are not limited
        Collider _pool = System.Array.Find(Object.FindObjectsOfType<Collider>(), c => c.gameObject.layer == LayerMask.NameToLayer("Water"));
        PlayerWater _water = _player.GetComponentInChildren<PlayerWater>();
        _player.transform.position = _pool.transform.position;
        for (int i = 0; i < 3; i++)
        {
            _water.gameObject.SendMessage("OnTriggerStay", _pool);
            Tap(KeyCode.Space);
            Play.Frames(5);
        }
        Assert.True(_water._isInWater);
        Assert.Equal(3, _move._currentJumps); // two on land
        // the camera's water detector, in the pool too (physics again): the underwater effect and muffled sound, off again outside
        GameObject _camera = CameraFunction._current._mainCamera.gameObject;
        CameraWaterDetector _detector = Object.FindObjectOfType<CameraWaterDetector>();
        _detector.gameObject.SendMessage("OnTriggerStay", _pool);
        Assert.True(_camera.GetComponent<WaterCamera>().effectActive);
        Assert.True(_camera.GetComponent<AudioLowPassFilter>().enabled);
        _water.gameObject.SendMessage("OnTriggerExit", _pool);
        _detector.gameObject.SendMessage("OnTriggerExit", _pool);
        Assert.False(_water._isInWater);
        Assert.False(_camera.GetComponent<WaterCamera>().effectActive);
        Assert.DoesNotContain(StandIn.Errors, e => e.StackTrace.Contains("PlayerClimbing") || e.StackTrace.Contains("LadderEndCap") || e.StackTrace.Contains("PlayerWater") || e.StackTrace.Contains("CameraWaterDetector"));
    }

    [Fact]
    public void Camera_Orbits_Zooms_Resets_AndUnlocksOnEscape()
    {
        Player _player = InGame();
        CameraFunction _camera = CameraFunction._current;
        CameraCollision _collision = CameraCollision._current;

        // orbit with the mouse: sensitivity from the settings, pitch clamped
        StandIn.SetAxis("Mouse X", 1f);
        StandIn.SetAxis("Mouse Y", 100f);
        Play.Frames(10);
        StandIn.SetAxis("Mouse X", 0f);
        StandIn.SetAxis("Mouse Y", 0f);
        Assert.Equal(10 * _camera.inputSensitivity, _camera._RotY, 3);
        Assert.Equal(_camera._clampAngleUp, _camera._RotX, 3);
        Assert.Equal(_camera._RotY, _camera.transform.rotation.eulerAngles.y, 1);

        // zoom out with the wheel
        float _distance = _collision.maxDistance;
        StandIn.SetAxis("Mouse ScrollWheel", 0.1f);
        Play.Frames(1);
        StandIn.SetAxis("Mouse ScrollWheel", 0f);
        Assert.Equal(_distance + 3.55f, _collision.maxDistance, 3);

        // reset (H) turns the camera behind the player
        Tap(KeyCode.H);
        Play.Frames(30);
        Assert.Equal(_player.transform.eulerAngles.y, _camera._RotY, 3);
        Assert.Equal(0f, _camera._RotX);

        // Escape frees the cursor: the mouse no longer orbits
        Tap(KeyCode.Escape);
        Assert.True(_camera._unlockedCamera);
        Play.Frames(1);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        float _rotY = _camera._RotY;
        StandIn.SetAxis("Mouse X", 1f);
        Play.Frames(5);
        StandIn.SetAxis("Mouse X", 0f);
        Assert.Equal(_rotY, _camera._RotY);

        // the camera rig follows the player
        _player.transform.position += new Vector3(20f, 0f, 0f);
        Play.Frames(60);
        Assert.True(Vector3.Distance(_camera.transform.position, _player.transform.position + _camera.positionAdjust) < 1f);
    }

    [Fact]
    public void GameManager_Lookups_FindTheLoadedData()
    {
        Play.Boot();
        GameManager _game = GameManager._current;
        Assert.Equal("Wood Sword", _game.LocateItem("Wood Sword")._itemName);
        Assert.Equal("Slime", _game.LocateCreep("Slime")._creepName);
        Assert.Equal("Slime Cull", _game.LocateQuest("Slime Cull")._questName);
        Assert.Equal("Recall", _game.LocateCondition("Recall_1")._conditionName); // name_rank
        Assert.Equal("Sturdy", _game.LocateStatModifier("Sturdy")._modifierTag);
        Assert.Equal("Imp", _game.LocateRace("Imp")._raceName);
        Assert.Equal("Normal", _game.LocateCombatElement("Normal")._elementName);
        Assert.Equal("Fighter", _game.LocateClass("Fighter")._className);
        Assert.Equal("Strike", _game.LocateSkill("Strike")._skillName);
        Assert.Null(_game.LocateItem("No Such Item"));
        Assert.Null(_game.LocateCondition("Recall")); // without its rank
    }
}
