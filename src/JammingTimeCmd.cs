/*
 * Swaps one element model for another after a timed delay, in two steps. Start runs Init, which
 * keeps the old element when the new one is a Climber. When the countdown reaches zero in step 1,
 * StartReplace asks the engine to swap the element, then plays the animation, sound, particle and
 * score, and moves to step 2. The countdown is not reset except for the popcorn-bucket case, so
 * step 2 normally calls Done on the next Update, and after 0.45 s in that case.
 */
using UnityEngine;

public class JammingTimeCmd : BaseCommand {

    private ElementModel _rawElement;
    private ElementModel _newElement;
    private Grid _grid;
    private bool _showScore;
    private bool _destroyOld;
    private float _timeCount;
    private int _step;
    private Source _source;

    public enum Source {
        Undefined,
        PopcornBucket
    }

    public JammingTimeCmd(ElementModel rawElement, ElementModel newElement, float animTime, bool showScore = true, Source source = Source.Undefined) {
        _showScore = showScore;
        _rawElement = rawElement;
        _newElement = newElement;
        _grid = LevelController.Current.currGridView;
        _destroyOld = true;
        // A negative animTime becomes 0, so the swap happens on the first Update.
        _timeCount = Mathf.Max(0, animTime);
        _step = 1;
        _source = source;
    }

    public override void Start() {
        base.Start();
        Init();
    }
	
	public override void Update(float deltaTime) {
        base.Update(deltaTime);
        _timeCount -= deltaTime;
        if (_timeCount <= 0) {
            if (_step == 1) {
                StartReplace();
                _step = 2;
            } else if (_step == 2) {
                Done();
            }            
        }
    }

    private void Init() {
        _destroyOld = true;
        if (_newElement.type == ElementType.Climber) {
            _destroyOld = false;
        }
    }

    private void StartReplace() {
        // The new element's view is looked up only after this call.
        Engine.Instance.ReplaceElement(_rawElement, _newElement, _destroyOld, true);
        Element newElementView = LevelController.Current.currGridView.GetElement(_newElement);

        bool playParticle = true;
        if (newElementView != null) {
            if (_newElement.type == ElementType.Climber) {
                // The old element's view is still there because _destroyOld is false for Climbers,
                // as set in Init.
                Element balloonElementView = _grid.GetElement(_rawElement);
                newElementView.ShowAnim("Balloon_generate", false, 0);
                newElementView.AddAnim("Balloon_still", true);
                balloonElementView.ShowAnim("change_balloon", false, 0);
                playParticle = false;
            } else if (_newElement.type == ElementType.Bomb) {
                // Subtype 4 gets the colour-bomb sound, and every other bomb subtype gets the
                // striped one.
                if (_newElement.subType == 4) {
                    SoundManager.Instance.CreateColorBomb();
                } else {
                    SoundManager.Instance.CreateStripedBomb();
                }
                newElementView.ShowBombAnim();
            } else {
                //play popcorn bucket arrive animation.
                if (_source == Source.PopcornBucket) {
                    newElementView.ShowAnim("arrived", false, 0);
                    playParticle = false;
                    // Restarts the countdown so that Done waits for the arrival animation.
                    _timeCount = 0.45f;
                }
            }
        }
        if (playParticle) {
            // x is the column, y is the row, and z = -1.
            Vector3 effectPos = new Vector3(_newElement.col, _newElement.row, -1);
		    EffectController.Current.ShowEffectAndDestroy("Effects/Particle/bomb/bomb", effectPos, 0, 1, 1, null, null, 12345f);
        }
        // The score is shown even when no view was found.
        if (_showScore)
            EffectController.Current.ShowElimScore(_newElement.row, _newElement.col, CommonConfig.Bonus, _newElement.color, 3);
    }

    public override string ToString() {
        return "RenewalElementViewCmd";
    }
}
