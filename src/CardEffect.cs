/*
 * Loops a fade on its own object while shown. StartAnime1 adds a one-shot 0.5-second MyTween with
 * Fade(0.5f), and that tween's finish callback sets ANIME_1_END. The next Update sees that state
 * and calls StartAnime2, which does the same with Fade(1f); its finish leads back to StartAnime1.
 * State is the only link between the tween callbacks and Update. SetView(false) breaks the cycle
 * by clearing the tween and resetting state to NONE.
 */
using UnityEngine;

public class CardEffect : MonoBehaviour {
    enum State {
        NONE,
        ANIME_1,
        ANIME_1_END,
        ANIME_2,
        ANIME_2_END
    }

    private SpriteRenderer _spRenderer;

    State state;

    /// <summary>
    /// Looks the SpriteRenderer up on first access and keeps it in _spRenderer for later calls.
    /// </summary>
    public SpriteRenderer spRenderer {
        get {
            if ( _spRenderer == null ) {
                _spRenderer = gameObject.GetComponent<SpriteRenderer>();
            }
            return _spRenderer;
        }
    }

    void Awake() {
        state = State.NONE;
    }

    void Update () {
        switch ( state ) {
        case State.ANIME_1_END:
            StartAnime2();
            break;
        case State.ANIME_2_END:
            StartAnime1();
            break;
        }
    }

    public void SetView( bool viewFlg ) {
        if ( viewFlg ) {
            gameObject.SetActive( true );
            StartAnime1();
        }else{
            MyTween tween = gameObject.GetComponent<MyTween>();
            if ( tween != null ) {
                tween.Clear();
            }
            state = State.NONE;
            gameObject.SetActive( false );
        }
    }

    void StartAnime1() {
        state = State.ANIME_1;
        float tweenTime = 0.5f;
        MyTween tween = MyTween.Add( gameObject, tweenTime, 0f, MyTween.Loop.ONCE );
        tween.Fade( 0.5f );
        tween.OnFinish += () => {
            state = State.ANIME_1_END;
        };
    }
    void StartAnime2() {
        state = State.ANIME_2;
        float tweenTime = 0.5f;
        MyTween tween = MyTween.Add( gameObject, tweenTime, 0f, MyTween.Loop.ONCE );
        tween.Fade( 1f );
        tween.OnFinish += () => {
            state = State.ANIME_2_END;
        };
    }
}
