/*
 * Stage states; RotatingSprite stops turning only while the stage is STATE_PAUSED.
 */
using UnityEngine;

public enum FPStageState {

    STATE_INIT,
    STATE_RUNNING,
    STATE_PAUSED

}
