/*
 * Holds a two-state debug screen with enter and exit hooks; both hooks are empty for either state.
 */
using UnityEngine;

public class DebugController : MonoBehaviour {
    enum State {
        TOP,
        WINNING_CHECK
    }

    public UIPanel uiPanel;

    State state = State.TOP;

    DebugWinningCheckViewer winningCheckViewer = null;

    void Update () {
    }

    //-------------------
    // 状態遷移
    //-------------------

    // ステート移行
    void SetState( State nextState ) {
        // EndState runs while state still holds the outgoing value, and StartState runs after the
        // switch with the previous value, so each hook can see both sides of the transition.
        EndState( nextState );

        State prevState = state;
        state = nextState;

        StartState( prevState );
    }

    // ステート終了時
    void EndState( State nextState ) {
        switch ( state ) {
        case State.TOP:
            break;
        case State.WINNING_CHECK:
            break;
        }
    }

    // ステート開始時
    void StartState( State prevState ) {
        switch ( state ) {
        case State.TOP:
            break;
        case State.WINNING_CHECK:
            break;
        }
    }
}
