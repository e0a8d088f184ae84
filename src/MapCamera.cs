/*
 * Drives an orthographic map camera under this transform, clamping its size and local position to
 * fixed map bounds. Each LateUpdate takes one motion source in priority order: queued scripted
 * segments, then a followed transform, then touch drag or pinch when Operable. The frame's
 * displacement becomes a velocity that carries on as inertia, is damped or pushed back near the
 * map edges, and decays over inchAcceleratedTime when nothing drives the camera. Drag, scale and
 * size changes are broadcast as named EventManager events.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;

public class MapCamera : MonoBehaviour {
    public const float cameraFar = 500;

    public Camera camera;
    public bool moveCharactor = false;

    public static string DragStartEvent = "MapCameraDragStart";
    public static string DragEndEvent = "MapCameraDragEnd";

    public static string ScaleStartEvent = "MapCameraScaleStart";
    public static string ScaleEndEvent = "MapCameraScaleEnd";

    public static string OrthographicUpdateEvent = "OrthographicUpdate";

    private bool _dragAction = false;
    private bool _scaleAction = false;

    /// <summary>
    /// Velocity in local units per second, derived from the last driven move and applied in every
    /// LateUpdate.
    /// </summary>
    private Vector3 _moveSpeed = Vector3.zero;

    /// <summary>
    /// Deceleration used on idle frames, set opposite to _moveSpeed so it reaches zero after
    /// inchAcceleratedTime.
    /// </summary>
    private Vector3 _inchAccelerated = Vector3.zero;

    /// <summary>
    /// Map bounds for the view's edges; the allowed centre range shrinks on each side by the
    /// half-view extents.
    /// </summary>
    static float viewWidthMin = -50.0f;
    static float viewWidthMax = 42.4f;
    static float viewHeightMin = -39;
    static float viewHeightMax = 35;
    static float cameraMinOrthographicSize = 3.5f;
    static float cameraMaxOrthographicSize = 8.5f;
    static float cameraDefaultOrthographicSize = 5.5f;
    static float operationAgility = 5.0f;
    static float scaleMultiple = 0.01f;
    /// <summary>
    /// inchSideRate times the orthographic size gives the width of the edge band where speed is
    /// damped or pushed back.
    /// </summary>
    static float inchSideRate = 0.25f;
    static float inchSideTime = 0.3f;
    static float inchAcceleratedTime = 0.8f;
    static float cameraZ = -100;

    /// <summary>
    /// Screen aspect (width/height) and sqrt(aspect² + 1), set once in Awake; e.g. 16:9 gives about
    /// 1.78 and 2.04.
    /// </summary>
    private float _sceneRate;
    private float _sceneDiagonalRate;

    private float _lastCameraOrthographicSize;

    [SerializeField]
    private Transform _followTarget;
    private Action _followFinished;
    private float _followSpeed = -1;


    /// <summary>
    /// Scripted segments; the head is triggered when it becomes head and dequeued when its NeedTime
    /// reaches zero.
    /// </summary>
    private Queue<MapCameraViewPointInfo> _viewInfo = new Queue<MapCameraViewPointInfo>();

    public void ViewViewPoint(MapCameraViewPoint viewPoint) {
        // Applies the viewpoint's size at once as the start size, passes no end size, and moves
        // over 0.5 s.
        MoveToLocalPosition(camera.transform.localPosition, viewPoint.TargetView, -1,
            viewPoint.cameraOrthographicSize, 0.5f);
    }

    public Vector3 WorldToCameraPoint(Vector3 worldPos) {
        var localPos = transform.InverseTransformPoint(worldPos);
        // z is forced to cameraZ, the same depth FixPos enforces.
        localPos.z = cameraZ;

        return localPos;
    }

    public void ViewTarget(Transform target, float timeLength) {
        ViewPosition(target.position, timeLength);
    }

    public void ViewPosition(Vector3 pos, float timeLength) {
        var start = camera.transform.localPosition;
        // Placing the camera at the world position converts it into a local target;
        // MoveToLocalPosition puts the start back before animating.
        camera.transform.position = pos;
        MoveToLocalPosition(start, camera.transform.localPosition, -1, -1, timeLength);
    }

    public void MoveToLocalPosition(Vector3 pos, float timeLength) {
        MoveToLocalPosition(camera.transform.localPosition, pos, -1, -1, timeLength);
    }

    public void MoveToLocalPosition(Vector3 start, Vector3 end, float startOrthographicSize, float endOrthographicSize, float timeLength) {
        // Cancels running segments and zeroes velocity before planning the new move.
        FinishViewInfo();

        // The end is placed and clamped first so endPos is reachable at the start size.
        camera.transform.localPosition = end;
        if (startOrthographicSize > 0) {
            camera.orthographicSize = startOrthographicSize;
        }
        FixCamera();

        // With no time, the camera stays at the clamped end and nothing is queued.
        if (timeLength > 0.0f) {
            var endPos = camera.transform.localPosition;
            camera.transform.localPosition = start;
            FixCamera();
            var fixPos = camera.transform.localPosition;

            var deltaPos = endPos - fixPos;
            // The first leg's size is the mean of end and current size; e.g. 5.5 to 8.5 goes
            // through 7. -1 means the leg keeps its size.
            var orthographicSize = -1.0f;
            if (endOrthographicSize > 0) {
                orthographicSize = (endOrthographicSize + camera.orthographicSize) / 2;
            }

            var distance = deltaPos.magnitude;
            // Moves longer than two view diagonals are split into an ease-in leg of one diagonal,
            // an instant jump to one diagonal short of the end, and an ease-out leg, each timed
            // half. E.g. size 5 at 16:9 gives a threshold near 20.4 and legs near 10.2.
            if (distance > camera.orthographicSize * _sceneDiagonalRate * 2) {
                deltaPos = deltaPos * camera.orthographicSize * _sceneDiagonalRate / distance;

                _viewInfo.Enqueue(new MapCameraViewPointInfo(fixPos + deltaPos, orthographicSize,
                    timeLength / 2, MTEaseMath.SineIn));
                _viewInfo.Enqueue(new MapCameraViewPointInfo(endPos - deltaPos, -1, 0.0f, null));
                _viewInfo.Enqueue(new MapCameraViewPointInfo(endPos, endOrthographicSize,
                    timeLength / 2, MTEaseMath.SineOut));
            } else {
                _viewInfo.Enqueue(new MapCameraViewPointInfo(endPos, endOrthographicSize,
                    timeLength, MTEaseMath.SineInOut));
            }
            // Only the head is triggered here; LateUpdate triggers each next segment as the
            // previous one ends.
            _viewInfo.Peek().Tigger(this);
        }
    }

    private void FinishViewInfo() {
        _viewInfo.Clear();
        ResetSpeed();
    }

    public void SetOrthographicSize(float value) {
        camera.orthographicSize = value;
        FixCamera();
    }

    public void SetOrthographicSizeToDefault() {
       SetOrthographicSize(cameraDefaultOrthographicSize);
    }

    public float CurrOrthographicSizePercent() {
        return Mathf.Clamp((camera.orthographicSize - cameraMinOrthographicSize) / cameraMaxOrthographicSize, 0, 1);
    }

    public bool Operable {
        get {return _operable;}
        // Setting the same value does nothing; a change drops gesture state and velocity, then
        // runs a LateUpdate step at once.
        set {
            if (_operable == value) {
                return;
            }
            _operable = value;
            _dragAction = false;
            _scaleAction = false;
            ResetSpeed();
            LateUpdate();
        }
    }

    private bool _operable = true;

    /// <summary>
    /// A null target only clears the follow; otherwise following starts at once. A speed of 0 or
    /// less means no cap.
    /// </summary>
    public void FollowTarget(Transform target, float speed, Action action) {
        ResetFollowInfo();
        if (target != null) {
            _followTarget = target;
            _followSpeed = speed;
            _followFinished = action;
            LateUpdate();
        }
    }

    private void ResetFollowInfo() {
        _followFinished = null;
        _followTarget = null;
        _followSpeed = -1;

        ResetSpeed();
    }

    private void FollowFinished() {
        if (_followFinished != null) {
            _followFinished();
        }
        // Cleared after the call, so the callback runs once per FollowTarget even though later
        // frames keep following.
        _followFinished = null;
    }

    private void ResetSpeed()
    {
        _moveSpeed = Vector3.zero;
        _inchAccelerated = Vector3.zero;
    }

    void Awake() {
        _sceneRate = Screen.width * 1.0f / Screen.height;
        _sceneDiagonalRate = Mathf.Sqrt(_sceneRate * _sceneRate + 1);
        // The child camera is fetched when none is assigned.
        if (camera == null) {
            camera = gameObject.GetComponentInChildren<Camera>();
        }
        camera.farClipPlane = cameraFar;
        SetOrthographicSizeToDefault();
    }

    void LateUpdate() {
        // Clamps first so sPos, the frame's start, lies inside bounds.
        FixCamera();
        var sPos = camera.transform.localPosition;
        var deltaTime = Time.deltaTime;
        var hasAction = false;
        if (_viewInfo.Count > 0) {
            float currTime = deltaTime;
            // Each head is updated with the full deltaTime while currTime drops by its remaining
            // time; when one finishes, the next is triggered and advanced if time is left.
            while (currTime > 0 && _viewInfo.Count > 0) {
                var vi = _viewInfo.Peek();;
                currTime -= vi.NeedTime();
                vi.Update(this, deltaTime);

                if (vi.NeedTime() <= 0) {
                    _viewInfo.Dequeue();
                    if (_viewInfo.Count > 0)
                    {
                        vi = _viewInfo.Peek();
                        _viewInfo.Peek().Tigger(this);
                    }
                }
            }

            hasAction = true;
            UpdateSpeedInfo(sPos, deltaTime);

            // Velocity is zeroed once the last segment ends.
            if (_viewInfo.Count == 0) {
                FinishViewInfo();
            }
        } else if (_followTarget != null) {
            // The snap only measures the wanted move: position is rebuilt later from sPos plus
            // _moveSpeed·deltaTime, so capping _moveSpeed limits the real step. E.g. a 10-unit gap
            // at speed 5 and 0.1 s frames moves 0.5 units; the follow counts as finished once the
            // uncapped speed fits the cap.
            camera.transform.position = _followTarget.position;

            hasAction = true;
            UpdateSpeedInfo(sPos, deltaTime);

            var finished = true;
            if (_followSpeed > 0) {
                var speed = _moveSpeed.magnitude;
                if (speed > _followSpeed) {
                    _moveSpeed *= _followSpeed / speed;
                    finished = false;
                }
            }

            if (finished) {
                FollowFinished();
            }
        } else {
            // A touch may replace deltaTime with its own delta time, which the speed and the move
            // step below then use.
            CheckOperation(ref deltaTime);

            if (_dragAction || _scaleAction) {
                hasAction = true;
                UpdateSpeedInfo(sPos, deltaTime);
            }
        }

        // Marks an idle camera being pushed back out of an edge band.
        var byMove = false;
        float inchSideWidth = inchSideRate * camera.orthographicSize;
        // Acceleration a that crosses band width w from rest in inchSideTime: a = 2w/t²; e.g. size
        // 5 gives w 1.25 and a about 27.8.
        var inchAcceleratedSpeed = inchSideWidth * 2 / inchSideTime / inchSideTime;
        var realViewWidthMin = viewWidthMin + camera.orthographicSize * _sceneRate;
        var realViewWidthMax = viewWidthMax - camera.orthographicSize * _sceneRate;
        var realViewHeightMin = viewHeightMin + camera.orthographicSize;
        var realViewHeightMax = viewHeightMax - camera.orthographicSize;
        // Left band: while driven or moving outward, speed shrinks in proportion to the distance
        // left to the bound; when idle, an inward speed sqrt(2·depth·a) is set with a matching
        // decay. E.g. at the bound with size 5 that is about 8.3.
        if (sPos.x - realViewWidthMin < inchSideWidth) {
            if (hasAction || _moveSpeed.x < 0) {
                _moveSpeed.x *= (sPos.x - realViewWidthMin) / inchSideWidth;
            } else {
                byMove = true;
                _moveSpeed.x = Mathf.Sqrt((inchSideWidth - sPos.x + realViewWidthMin) * 2
                    / inchAcceleratedSpeed) * inchAcceleratedSpeed;
                _inchAccelerated.x = -_moveSpeed.x / inchAcceleratedTime;
            }
        } else if (realViewWidthMax - sPos.x < inchSideWidth) {
            if (hasAction || _moveSpeed.x > 0) {
                _moveSpeed.x *= (realViewWidthMax - sPos.x) / inchSideWidth;
            } else {
                byMove = true;
                _moveSpeed.x = -Mathf.Sqrt((inchSideWidth + sPos.x - realViewWidthMax) * 2 
                    / inchAcceleratedSpeed) * inchAcceleratedSpeed;
                _inchAccelerated.x = -_moveSpeed.x / inchAcceleratedTime;
            }
        }
        if (sPos.y - realViewHeightMin < inchSideWidth) {
            if (hasAction || _moveSpeed.y < 0) {
                _moveSpeed.y *= (sPos.y - realViewHeightMin) / inchSideWidth;
            } else {
                byMove = true;
                _moveSpeed.y = Mathf.Sqrt((inchSideWidth - sPos.y + realViewHeightMin) * 2
                    / inchAcceleratedSpeed) * inchAcceleratedSpeed;
                _inchAccelerated.y = -_moveSpeed.y / inchAcceleratedTime;
            }
        } else if (realViewHeightMax - sPos.y < inchSideWidth) {
            if (hasAction || _moveSpeed.y > 0) {
                _moveSpeed.y *= (realViewHeightMax - sPos.y) / inchSideWidth;
            } else {
                byMove = true;
                _moveSpeed.y = -Mathf.Sqrt((inchSideWidth + sPos.y - realViewHeightMax) * 2 
                    / inchAcceleratedSpeed) * inchAcceleratedSpeed;
                _inchAccelerated.y = -_moveSpeed.y / inchAcceleratedTime;
            }
        }

        // Idle decay: each axis moves toward zero by |_inchAccelerated|·deltaTime without crossing
        // it.
        if (!hasAction && !byMove) {
            if (_moveSpeed.x > 0) {
                _moveSpeed.x -= Mathf.Min(-_inchAccelerated.x * deltaTime, _moveSpeed.x);
            } else if (_moveSpeed.x < 0) {
                _moveSpeed.x += Mathf.Min(_inchAccelerated.x * deltaTime, -_moveSpeed.x);
            }
            if (_moveSpeed.y > 0) {
                _moveSpeed.y -= Mathf.Min(-_inchAccelerated.y * deltaTime, _moveSpeed.y);
            } else if (_moveSpeed.y < 0) {
                _moveSpeed.y += Mathf.Min(_inchAccelerated.y * deltaTime, -_moveSpeed.y);
            }
        }

        // Position is always frame start plus the velocity step, then clamped; on driven frames
        // this repeats the measured move, scaled down inside edge bands.
        sPos.x += _moveSpeed.x * deltaTime;
        sPos.y += _moveSpeed.y * deltaTime;
        camera.transform.localPosition = sPos;
        FixCamera();

        // Fires when the size differs from the last broadcast value, whether it came from a pinch,
        // a segment or SetOrthographicSize.
        if (_lastCameraOrthographicSize != camera.orthographicSize) {
            _lastCameraOrthographicSize = camera.orthographicSize;
            EventManager.ExecuteEvent(OrthographicUpdateEvent);
        }
    }

    private void UpdateSpeedInfo(Vector3 sPos, float deltaTime)
    {
        FixCamera();
        // Speed comes from the clamped frame move; a frame without time keeps the speed it had.
        if (deltaTime <= 0) {
            return;
        }
        _moveSpeed = (camera.transform.localPosition - sPos) / deltaTime;
        // Deceleration for later idle frames, reaching zero after inchAcceleratedTime.
        _inchAccelerated = -_moveSpeed / inchAcceleratedTime;
    }

    private void CheckOperation(ref float deltaTime) {
        // Gesture flags are cleared without sending end events.
        if (!Operable) {
            _dragAction = false;
            _scaleAction = false;
            return;
        }

        var newDrag = false;
        var newScale = false;

        // One finger starts a drag once it moves more than operationAgility pixels in a frame,
        // then follows any move; a frame without movement ends the drag. Pixels scale by
        // 2·size/Screen.height, e.g. 100 pixels at size 5.4 on a 1080-pixel screen move 1 unit.
        if (Input.touchCount == 1) {
            if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                Vector3 deltaPos = Input.GetTouch(0).deltaPosition;
                deltaTime = Input.GetTouch(0).deltaTime;
                if (_dragAction || deltaPos.magnitude > operationAgility) {
                    Vector3 pos = camera.transform.localPosition;
                    pos.x -= deltaPos.x / Screen.height * camera.orthographicSize * 2;
                    pos.y -= deltaPos.y / Screen.height * camera.orthographicSize * 2;
                    camera.transform.localPosition = pos;

                    newDrag = true;
                }
            } else if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                if (moveCharactor && MapManager.Current != null) {
                    if (Input.GetTouch(0).deltaPosition.magnitude < operationAgility) {
                        MapManager.Current.MoveCharactorTo(Input.GetTouch(0).position);
                    }
                }
            }
        } else if (Input.touchCount == 2) {
            Vector2 lBeganTouch = Input.GetTouch(0).position;
            Vector2 lEndTouch = lBeganTouch + Input.GetTouch(0).deltaPosition;
            Vector2 rBeganTouch = Input.GetTouch(1).position;
            Vector2 rEndTouch = rBeganTouch + Input.GetTouch(1).deltaPosition;

            // Positive when the fingers move together, which grows the size and shows more map;
            // e.g. 100 pixels closer adds 1.
            float delta = (lBeganTouch - rBeganTouch).magnitude - (lEndTouch - rEndTouch).magnitude;
            if (_scaleAction || Mathf.Abs(delta) > operationAgility) {
                camera.orthographicSize += delta * scaleMultiple;

                newScale = true;
            }
        }

        // Start and end events fire only when a flag changes.
        if (_dragAction != newDrag) {
            _dragAction = newDrag;
            if (_dragAction) {
                EventManager.ExecuteEvent(DragStartEvent);
            } else {
                EventManager.ExecuteEvent(DragEndEvent);
            }
        }
        if (_scaleAction != newScale) {
            _scaleAction = newScale;
            if (_scaleAction) {
                EventManager.ExecuteEvent(ScaleStartEvent);
            } else {
                EventManager.ExecuteEvent(ScaleEndEvent);
            }
        }
    }

    private void FixCamera() {
        // Size is clamped to 3.5–8.5 only while operable, so scripted sizes outside that range
        // hold when input is disabled.
        if (Operable) {
            camera.orthographicSize = Mathf.Clamp(camera.orthographicSize,
                cameraMinOrthographicSize, cameraMaxOrthographicSize);
        }

        var pos = camera.transform.localPosition;
        FixPos(ref pos);
        camera.transform.localPosition = pos;
    }

    private void FixPos(ref Vector3 pos) {
        // E.g. size 5 at 16:9 allows x in about [-41.1, 33.5] and y in [-34, 30].
        pos.x = Mathf.Clamp(pos.x, viewWidthMin + camera.orthographicSize * _sceneRate,
            viewWidthMax - camera.orthographicSize * _sceneRate);
        pos.y = Mathf.Clamp(pos.y, viewHeightMin + camera.orthographicSize,
            viewHeightMax - camera.orthographicSize);
        pos.z = cameraZ;
    }
}
