/*
 * Spring event that holds the cutscene until the player performs one of the enabled touch
 * operations: tap, pinch or drag. OnTrigger activates polling, and OnEnd and OnReverse stop it;
 * all three go through SetActive, which also clears progress. While active, Update polls touches
 * each frame until an awaited operation is detected. It then counts time and calls End once
 * actionFinishWaitTimeLength has passed.
 */
using CinemaDirector;
using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// 等待操作
    /// </summary>
    [CutsceneItem("Operation", "WaitingForOperation", CutsceneItemGenre.GlobalItem)]
    public class WaitingForOperationEvent : CinemaGlobalSpringEvent
    {
        /// <summary>
        /// 操作灵敏度
        /// </summary>
        private static float operationAgility = 3.0f;

        /// <summary>
        /// 是否等待点击
        /// </summary>
        public bool waitClick = false;
        /// <summary>
        /// 是否等待缩放
        /// </summary>
        public bool waitScale = false;
        /// <summary>
        /// 是否等待拖动
        /// </summary>
        public bool waitDrag = false;

        /// <summary>
        /// 操作满足条件后多长时间结束等待（秒）
        /// </summary>
        public float actionFinishWaitTimeLength = -1f;
        /// <summary>
        /// A value of -1 means no awaited operation has completed yet. Update starts counting from
        /// 0 on the first frame one has, and SetActive puts it back to -1.
        /// </summary>
        private float _timeCount = -1f;

        /// <summary>
        /// 是否开启
        /// </summary>
        bool _active = false;
        /// <summary>
        /// 是否完成了点击
        /// </summary>
        bool _clickFinished = false;
        /// <summary>
        /// 是否完成了缩放
        /// </summary>
        bool _scaleFinished = false;
        /// <summary>
        /// 是否完成了移动
        /// </summary>
        bool _dragFinished = false;

        protected override void OnTrigger()
        {
            SetActive(true);
        }

        protected override void OnEnd()
        {
            SetActive(false);
        }

        protected override void OnReverse()
        {
            SetActive(false);
        }

        private void Update()
        {
            if (_active)
            {
                // Any single enabled operation that has finished is enough; the three checks
                // combine as an OR.
                bool actionDone = false;
                if (actionDone == false && waitClick && _clickFinished)
                {
                    actionDone = true;
                }
                if (actionDone == false && waitScale && _scaleFinished)
                {
                    actionDone = true;
                }
                if (actionDone == false && waitDrag && _dragFinished)
                {
                    actionDone = true;
                }

                if (actionDone)
                {
                    if (_timeCount < 0)
                    {
                        _timeCount = 0f;
                    }
                    _timeCount += Time.deltaTime;
                    // With the default length of -1, the event ends on the first frame after
                    // completion. With 0.5 at 60 fps (deltaTime about 0.0167), it ends about 30
                    // frames later.
                    if (actionFinishWaitTimeLength <= _timeCount)
                    {
                        End();
                    }
                }
                else
                {
                    // Touches are polled only while nothing awaited is finished. If waitClick,
                    // waitScale and waitDrag are all false, nothing can finish, and the event ends
                    // only through Skip or Reverse.
                    CheckOperation();
                }
            }
        }

        /// <summary>
        /// Each Check method is true only while that operation is awaited and not yet done.
        /// </summary>
        bool CheckClick()
        {
            return waitClick && _clickFinished == false;
        }

        bool CheckScale()
        {
            return waitScale && _scaleFinished == false;
        }

        bool CheckDrag()
        {
            return waitDrag && _dragFinished == false;
        }

        private void CheckOperation()
        {
            // Exactly one touch can count as a drag or tap, and exactly two as a pinch; three or
            // more touches are ignored.
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (CheckDrag())
                    {
                        // A drag needs one frame's touch movement above operationAgility, which is
                        // 3 pixels.
                        if (Input.GetTouch(0).deltaPosition.magnitude > operationAgility)
                        {
                            _dragFinished = true;
                        }
                    }
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    // Any single touch that ends counts as a click, including one that had moved.
                    if (CheckClick())
                    {
                        _clickFinished = true;
                    }
                }
            }
            else if (Input.touchCount == 2)
            {
                if (CheckScale())
                {
                    Vector2 point1Curr = Input.GetTouch(0).position;
                    // The Old points are the current positions plus each touch's deltaPosition.
                    Vector2 point1Old = point1Curr + Input.GetTouch(0).deltaPosition;
                    Vector2 point2Curr = Input.GetTouch(1).position;
                    Vector2 point2Old = point2Curr + Input.GetTouch(1).deltaPosition;

                    // Difference between the two separations. For example, touches 100 px apart
                    // whose Old points are 106 px apart give dDist -6, and its magnitude of 6
                    // exceeds 3.
                    float dDist = (point1Curr - point2Curr).magnitude - (point1Old - point2Old).magnitude;
                    if (Mathf.Abs(dDist) > operationAgility)
                    {
                        _scaleFinished = true;
                    }
                }
            }
        }

        /// <summary>
        /// Trigger, end and reverse all pass through here, so every activation starts with cleared
        /// completion flags and timer.
        /// </summary>
        private void SetActive(bool active)
        {
            _active = active;
            _clickFinished = false;
            _scaleFinished = false;
            _dragFinished = false;
            _timeCount = -1f;
        }
    }
}
