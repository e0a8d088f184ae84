/*
 * Runs game commands frame by frame and holds per-cell delays before a cell may receive again.
 * AddCommand files each command into the move-element list or the other list, then starts it at
 * once, gives it a countdown in _waitingTimes, or queues it in _delayStartCmds to start at the end
 * of the next Update. Each Update advances move-element commands, then the others, then starts
 * queued commands, then counts down cell delays and calls Engine.Instance.SetCellAllowReceive when
 * one runs out. An ElimSquareCmd that has finished its first bomb is held aside until
 * StartSecondBombCmds returns it to the other list.
 */
using System.Collections.Generic;

public class Commander {

    private List<CellModel> _delayRecvCells;
    private Dictionary<CellModel, float> _delayRecvTimes;
    private Dictionary<BaseCommand, float> _waitingTimes;
    private List<BaseCommand> _moveElemCmds, _otherCmds;
    private List<BaseCommand> _secondBombCmds;
    private List<BaseCommand> _delayStartCmds;
    private bool _isUpdating;

    public Commander() {
        _delayRecvCells = new List<CellModel>();
        _delayRecvTimes = new Dictionary<CellModel, float>();
        _waitingTimes = new Dictionary<BaseCommand, float>();
        _moveElemCmds = new List<BaseCommand>();
        _otherCmds = new List<BaseCommand>();
        _secondBombCmds = new List<BaseCommand>();
        _delayStartCmds = new List<BaseCommand>();
    }

    public bool isUpdating {
        get { return _isUpdating; }
    }

    /// <summary>
    /// Held second-bomb commands are not counted here.
    /// </summary>
    public bool isEmpty {
        get {
            return (_moveElemCmds.Count == 0) && (_otherCmds.Count == 0) && (_delayRecvCells.Count == 0);
        }
    }

    public void AddCommand(BaseCommand cmd, float delay = 0, bool delayStart = false) {
        if (cmd is MoveElementCmd) {
            _moveElemCmds.Add(cmd);
        } else {
            _otherCmds.Add(cmd);
        }
        // A positive delay takes precedence, so delayStart is ignored when delay > 0.
        if (delay > 0) {
            // Dictionary.Add throws if the same command is added with a delay again before its
            // countdown ends.
            _waitingTimes.Add(cmd, delay);
        } else if (delayStart) {
            _delayStartCmds.Add(cmd);
        } else {
            cmd.Start();
        }
        
    }

    public bool StartSecondBombCmds() {
        bool started = false;
        if (_secondBombCmds.Count > 0) {
            // The index only advances when nothing was removed, because RemoveAt shifts later
            // items down into slot i.
            for (int i = 0; i < _secondBombCmds.Count; ) {
                ElimSquareCmd cmd = _secondBombCmds[i] as ElimSquareCmd;
                if (cmd.StartSecondBomb()) {
                    _otherCmds.Add(cmd);
                    _secondBombCmds.RemoveAt(i);
                    started = true;
                } else {
                    i++;
                }
            }
            return started;
        } else {
            return false;
        }
    }

    public void SetCellRecvDelayTime(CellModel cell, float delayTime) {
        if (_delayRecvTimes.ContainsKey(cell)) {
            // Keeps the longer delay: with 0.3 stored, 0.5 replaces it and 0.2 is ignored.
            if (_delayRecvTimes[cell] < delayTime) {
                _delayRecvTimes[cell] = delayTime;
            }
        } else {
            _delayRecvCells.Add(cell);
            _delayRecvTimes.Add(cell, delayTime);
        }
    }

    public void Update(float deltaTime) {
        _isUpdating = true;
        if (_moveElemCmds.Count > 0) {
            UpdateCmds(_moveElemCmds, deltaTime);
        }
        if (_otherCmds.Count > 0) {
            UpdateCmds(_otherCmds, deltaTime);
        }
        // These start after both lists were updated, so a command queued with delayStart gets its
        // first Update on the following frame.
        if (_delayStartCmds.Count > 0) {
            for(int i = 0, imax = _delayStartCmds.Count; i < imax; i++) {
                _delayStartCmds[i].Start();
            }
            _delayStartCmds.Clear();
        }
        UpdateDelayRecvTimes(deltaTime);
        _isUpdating = false;
    }

    private void UpdateCmds(List<BaseCommand> cmds, float deltaTime) {
        // Indices are gathered during the loop and removed afterwards in reverse, so earlier
        // removals do not shift indices still to be removed.
        List<int> cmdsToDelete = new List<int>();
        // imax is fixed before the loop, so commands added to this list while it runs are not
        // visited until the next frame.
        for (int i = 0, imax = cmds.Count; i < imax; i++) {
            BaseCommand cmd = cmds[i];
            if (_waitingTimes.ContainsKey(cmd)) {
                float remainTime = _waitingTimes[cmd] - deltaTime;
                // A command whose countdown ends is started but not updated in this frame; a 0.1
                // delay with 0.05 steps leaves 0.05, then reaches 0 and starts.
                if (remainTime <= 0) {
                    _waitingTimes.Remove(cmd);
                    cmd.Start();
                } else {
                    _waitingTimes[cmd] = remainTime;
                }
            } else if (!_delayStartCmds.Contains(cmd)) {
                cmd.Update(deltaTime);
                if (cmd.isDone) {
                    cmdsToDelete.Add(i);
                } else if (cmd is ElimSquareCmd) {
                    ElimSquareCmd elimSquareCmd = cmd as ElimSquareCmd;
                    // After its first bomb, and before its second has started, the command leaves
                    // the active list and only returns through StartSecondBombCmds.
                    if ((!elimSquareCmd.isSecondBombStart) && (elimSquareCmd.bombCount == 1)) {
                        cmdsToDelete.Add(i);
                        _secondBombCmds.Add(elimSquareCmd);
                    }
                }
            }
        }
        for (int i = cmdsToDelete.Count - 1; i >= 0; i--) {
            cmds.RemoveAt(cmdsToDelete[i]);
        }
    }

    private void UpdateDelayRecvTimes(float deltaTime) {
        for (int i = _delayRecvCells.Count - 1; i >= 0; i--) {
            CellModel cell = _delayRecvCells[i];
            float remainTime = _delayRecvTimes[cell] - deltaTime;
            // A delay that lands exactly on 0 releases the cell.
            if (remainTime > 0) {
                _delayRecvTimes[cell] = remainTime;
            } else {
                _delayRecvCells.RemoveAt(i);
                _delayRecvTimes.Remove(cell);
                Engine.Instance.SetCellAllowReceive(cell);
            }
        }
    }

    public bool IsContainDelayRecvs(CellModel cell) {
        return _delayRecvCells.Contains(cell);
    }
}
