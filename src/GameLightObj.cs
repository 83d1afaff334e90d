/*
 * Controls one light sprite loaded from a prefab, placed and scaled by its LightType and shown or
 * hidden in one of three ways. CreateObject instantiates the prefab under a parent and calls
 * SetLightType, which stores the type and applies its position and scale from LIGHT_TYPE_DATA.
 * SetView looks up the type's ViewType: FIELD fades the alpha, MY slides below the screen, and
 * ENEMY slides above it. When shown again, the light returns to its stored position. Each change
 * is either a 0.2 second MyTween or an immediate assignment, chosen by tweenFlg.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLightObj : MonoBehaviour {
  //カードが無いときの明るさ
  private const float VIEW_ALPHA = 100f / 255f;

  public enum LightType {
    FIELD,
    MY,
    ENEMY
  }

  /// <summary>
  /// Holds FIELD until SetLightType runs, which CreateObject does before returning.
  /// </summary>
  private LightType lightType;

  public void SetView( bool viewFlg, bool tweenFlg = true ) {
    switch ( LIGHT_TYPE_DATA[ lightType ].viewType ) {
    case ViewType.NONE:
      this.ViewNone( viewFlg, tweenFlg );
      break;
    case ViewType.UP:
      this.ViewUp( viewFlg, tweenFlg );
      break;
    case ViewType.DOWN:
      this.ViewDown( viewFlg, tweenFlg );
      break;
    }
  }

  private void SetLightType( LightType lightType ) {
    this.lightType = lightType;
    this.transform.localPosition = LIGHT_TYPE_DATA[ lightType ].pos;
    this.transform.localScale = LIGHT_TYPE_DATA[ lightType ].scale;
  }

  private void ViewNone( bool viewFlg, bool tweenFlg ) {
    if ( viewFlg ) {
      if ( tweenFlg ) {
        MyTween tween = MyTween.Add( this.gameObject, 0.2f, 0f, MyTween.Loop.ONCE );
        // A NONE light only changes alpha; its position stays where SetLightType put it.
        tween.Fade( VIEW_ALPHA, null );
      } else {
        SpriteRenderer renderer = this.gameObject.GetComponent<SpriteRenderer>();
        Color col = renderer.color;
        col.a = VIEW_ALPHA;
        renderer.color = col;
      }
    } else {
      if ( tweenFlg ) {
        MyTween tween = MyTween.Add( this.gameObject, 0.2f, 0f, MyTween.Loop.ONCE );
        tween.Fade( 0f, null );
      } else {
        SpriteRenderer renderer = this.gameObject.GetComponent<SpriteRenderer>();
        Color col = renderer.color;
        col.a = 0f;
        renderer.color = col;
      }
    }
  }

  private enum ViewType {
    NONE,
    UP,
    DOWN
  }

  private void ViewUp( bool viewFlg, bool tweenFlg ) {
    if ( viewFlg ) {
      if ( tweenFlg ) {
        MyTween tween = MyTween.Add( this.gameObject, 0.2f, 0f, MyTween.Loop.ONCE );
        tween.Move( LIGHT_TYPE_DATA[ lightType ].pos, null );
      } else {
        this.transform.localPosition = LIGHT_TYPE_DATA[ lightType ].pos;
      }
    } else {
      //ゲーム画面の上に画像のYサイズ分動かした位置へ移動
      //Yサイズ分動かすのはライトの拡大率が場所により違うので
      Vector3 endPos = Vector3.up * ( Screen.height / 2 + SPRITE_SCALE.y * LIGHT_TYPE_DATA[ lightType ].scale.y );

      // The hide target is half the screen height plus the sprite's scaled height. For ENEMY on a
      // 1080 pixel screen, that is 540 + 409 × 1.1 = 989.9. Screen.height / 2 is integer division,
      // so odd heights lose the half pixel.
      if ( tweenFlg ) {
        MyTween tween = MyTween.Add( this.gameObject, 0.2f, 0f, MyTween.Loop.ONCE );
        tween.Move( endPos, null );
      } else {
        this.transform.localPosition = endPos;
      }
    }
  }

  private void ViewDown( bool viewFlg, bool tweenFlg ) {
    if ( viewFlg ) {
      if ( tweenFlg ) {
        MyTween tween = MyTween.Add( this.gameObject, 0.2f, 0f, MyTween.Loop.ONCE );
        tween.Move( LIGHT_TYPE_DATA[ lightType ].pos, null );
      } else {
        this.transform.localPosition = LIGHT_TYPE_DATA[ lightType ].pos;
      }
    } else {
      //ゲーム画面の下に画像のYサイズ分動かした位置へ移動
      //Yサイズ分動かすのはライトの拡大率が場所により違うので
      Vector3 endPos = Vector3.down * ( Screen.height / 2 + SPRITE_SCALE.y * LIGHT_TYPE_DATA[ lightType ].scale.y );
          
      // The same offset mirrored downward: on a 1080 pixel screen, a MY light ends at y = -989.9.
      if ( tweenFlg ) {
        MyTween tween = MyTween.Add( this.gameObject, 0.2f, 0f, MyTween.Loop.ONCE );
        tween.Move( endPos, null );
      } else {
        this.transform.localPosition = endPos;
      }
    }
  }

  /// <summary>
  /// One row of LIGHT_TYPE_DATA holds a type's shown position and scale and the way SetView hides
  /// it; lightType repeats the dictionary key.
  /// </summary>
  private class FieldData {
    public LightType lightType;
    public Vector3 pos;
    public Vector3 scale;
    public ViewType viewType;
    public FieldData( LightType lightType, Vector3 pos, Vector3 scale, ViewType viewType ) {
      this.lightType = lightType;
      this.pos = pos;
      this.scale = scale;
      this.viewType = viewType;
    }
  }
  
  private static readonly Dictionary<LightType, FieldData> LIGHT_TYPE_DATA = new Dictionary<LightType, FieldData>() {
    { LightType.FIELD, new FieldData( LightType.FIELD, new Vector3( 0f, 0f, 0f ), new Vector3( 2.45f, 1.46f, 1f ), ViewType.NONE ) },
    { LightType.MY, new FieldData( LightType.MY, new Vector3( 0f, -350f, 0f ), new Vector3( 2.45f, 1.1f, 1f ), ViewType.DOWN ) },
    { LightType.ENEMY, new FieldData( LightType.ENEMY, new Vector3( 0f, 350f, 0f ), new Vector3( 2.45f, 1.1f, 1f ), ViewType.UP ) }
  };
  /// <summary>
  /// Sprite size in pixels; SetView multiplies its y by a type's scale.y to get the offset added
  /// beyond half the screen height when hiding.
  /// </summary>
  private static readonly Vector3 SPRITE_SCALE = new Vector3( 409f, 409, 1f );

  public static GameLightObj CreateObject( GameObject parentObj, LightType lightType, bool activeFlg = true ) {
    string pass = "Prefabs/Game/GameLightObj";
    // The prefab is spawned with the parent's local rotation as its world rotation and then
    // parented. SetLightType then overwrites its local position and scale.
    GameObject obj = (GameObject)Instantiate( Resources.Load( pass ), Vector3.zero, parentObj.transform.localRotation );
    obj.transform.SetParent( parentObj.transform );
    // activeFlg only sets the active state; the light type is applied even when the object is
    // inactive.
    obj.SetActive( activeFlg );
    GameLightObj gameLightObj = obj.GetComponent<GameLightObj>();
    gameLightObj.SetLightType( lightType );
    return gameLightObj;
  }
}
