/*
 * Plays background music, jingles and sound effects through one lazily created singleton that
 * survives scene loads. It owns two AudioSources: one for music, and one shared by jingles and
 * effects. Each sound type maps through SOUND_DATA to a resource name under a category folder.
 * GetAudioClip loads clips on first use into a per-category cache, which RefreshLoadBgm and
 * ClearLoadResource prune. Playback is gated by a master flag plus per-channel flags read from
 * OptionData, and volumes scale by the option-chosen level. Music changes fade through MyTween
 * volume tweens, with bgmFade marking a stop fade in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サウンド管理（シングルトン）
/// </summary>
public class SoundManager : MonoBehaviour {

	//-------------------------------------------------------------------------
	// 定数
	//-------------------------------------------------------------------------

	// サウンドのリソースパス
	private const string LOAD_RES_PATH = "Sounds/";

	//-------------------------------------------------------------------------
	// メンバ
	//-------------------------------------------------------------------------

	// インスタンス
	private static SoundManager _instance;

	// 読み込むリソース
	private Dictionary<Category, Dictionary<int, AudioClip>> dicAudioClip = 
		new Dictionary<Category, Dictionary<int, AudioClip>>{ {Category.BGM,new Dictionary<int, AudioClip>()}, {Category.JINGLE,new Dictionary<int, AudioClip>()}, {Category.SE,new Dictionary<int, AudioClip>()} };

	// サウンドデータ（プレハブから作成するカテゴリフォルダ名称）
	private static readonly Dictionary<Category, string> CATEGORY_PATH = new Dictionary<Category, string>{ {Category.BGM,"BGM/"}, {Category.JINGLE,"Jingle/"}, {Category.SE,"SE/"} };

	// サウンドデータ
	private static readonly Dictionary<Category, Dictionary<int, SoundData>> SOUND_DATA = 
		new Dictionary<Category, Dictionary<int, SoundData>>()
	{ 
		{
			Category.BGM,
			new Dictionary<int, SoundData>
			{
				{(int)BgmType.TITLE, new SoundData(Category.BGM, (int)BgmType.TITLE, "bgm_title_menu", new List<string> { "Title" })},
				{(int)BgmType.GAME_01, new SoundData(Category.BGM, (int)BgmType.GAME_01, "bgm_hanahudaonline", new List<string> { "Game" })},
				{(int)BgmType.OTHER, new SoundData(Category.BGM, (int)BgmType.OTHER, "bgm_collection", new List<string> { "Lobby", "Option", "Ranking", "Friend", "FriendLobby", "Game" })},
			}
		},
		{
			Category.JINGLE,
			new Dictionary<int, SoundData>
			{
				{(int)JingleType.EFFECT, new SoundData(Category.JINGLE, (int)JingleType.EFFECT, "fan_game01"	)},
				{(int)JingleType.KOIKOI, new SoundData(Category.JINGLE, (int)JingleType.KOIKOI	, "fan_koikoi"	)},
				{(int)JingleType.WIN, new SoundData(Category.JINGLE, (int)JingleType.WIN, "fan_win"			)},
				{(int)JingleType.LOSE, new SoundData(Category.JINGLE, (int)JingleType.LOSE	, "fan_lose"		)},
			}
		},
		{
			Category.SE,
			new Dictionary<int, SoundData>
			{
				{(int)SeType.SELECT			,new SoundData(Category.SE, (int)SeType.SELECT			, "se_decide02"				)},
				{(int)SeType.CANCEL			,new SoundData(Category.SE, (int)SeType.CANCEL			, "se_cancel01"				)},
				{(int)SeType.DEAL			,new SoundData(Category.SE, (int)SeType.DEAL			, "se_place01"				)},
				{(int)SeType.TAKE_OUT_CARD	,new SoundData(Category.SE, (int)SeType.TAKE_OUT_CARD	, "se_card01"				)},
				{(int)SeType.TAKE_OUT_CARD_STRONG	,new SoundData(Category.SE, (int)SeType.TAKE_OUT_CARD_STRONG	, "se_break01"				)},
				{(int)SeType.SCROLL			,new SoundData(Category.SE, (int)SeType.SCROLL			, "se_scroll01"				)},
				{(int)SeType.COUNT			,new SoundData(Category.SE, (int)SeType.COUNT			, "se_count"				)},
				{(int)SeType.KIRAN			,new SoundData(Category.SE, (int)SeType.KIRAN			, "se_kiran"				)},
				{(int)SeType.HI				,new SoundData(Category.SE, (int)SeType.HI				, "vo_22_01"				)},
				{(int)SeType.GET				,new SoundData(Category.SE, (int)SeType.GET				, "vo_23_01"				)},
				{(int)SeType.GOOD			,new SoundData(Category.SE, (int)SeType.GOOD			, "vo_good1"				)},
				{(int)SeType.SURPRISE		,new SoundData(Category.SE, (int)SeType.SURPRISE		, "se_wow"					)},
				{(int)SeType.CHICKEN			,new SoundData(Category.SE, (int)SeType.CHICKEN			, "se_chicken_gaincontrol"	)},
				{(int)SeType.UEN				,new SoundData(Category.SE, (int)SeType.UEN				, "vo_01_01"				)},
				{(int)SeType.SHOBON			,new SoundData(Category.SE, (int)SeType.SHOBON			, "vo_02_01"				)},
				{(int)SeType.GEGE			,new SoundData(Category.SE, (int)SeType.GEGE			, "vo_03_01"				)},
				{(int)SeType.EHHEN			,new SoundData(Category.SE, (int)SeType.EHHEN			, "vo_04_01"				)},
				{(int)SeType.PUNPUN			,new SoundData(Category.SE, (int)SeType.PUNPUN			, "vo_05_01"				)},	
				{(int)SeType.NIYARI			,new SoundData(Category.SE, (int)SeType.NIYARI			, "vo_06_01"				)},
				{(int)SeType.CHU				,new SoundData(Category.SE, (int)SeType.CHU				, "vo_07_01"				)},
				{(int)SeType.DOKIDOKI		,new SoundData(Category.SE, (int)SeType.DOKIDOKI		, "vo_08_01"				)},
				{(int)SeType.GANBARE			,new SoundData(Category.SE, (int)SeType.GANBARE			, "vo_09_01"				)},
				{(int)SeType.AHAHA			,new SoundData(Category.SE, (int)SeType.AHAHA			, "vo_10_01"				)},
				{(int)SeType.YABAI			,new SoundData(Category.SE, (int)SeType.YABAI			, "vo_11_01"				)},
				{(int)SeType.MISSTTA			,new SoundData(Category.SE, (int)SeType.MISSTTA			, "vo_12_01"				)},
				{(int)SeType.BYEBYE			,new SoundData(Category.SE, (int)SeType.BYEBYE			, "vo_13_01"				)},
				{(int)SeType.ARIGATOUGOZAIMASHITA	,new SoundData(Category.SE, (int)SeType.ARIGATOUGOZAIMASHITA	, "vo_14_01"				)},
				{(int)SeType.ARIGATOU	,new SoundData(Category.SE, (int)SeType.ARIGATOU	, "vo_15_01"				)},
				{(int)SeType.YOROSIKU	,new SoundData(Category.SE, (int)SeType.YOROSIKU	, "vo_16_01"				)},
				{(int)SeType.ITADAKI			,new SoundData(Category.SE, (int)SeType.ITADAKI			, "vo_17_01"				)},
				{(int)SeType.GOMENNE			,new SoundData(Category.SE, (int)SeType.GOMENNE			, "vo_24_02"				)},
				{(int)SeType.AWAWA			,new SoundData(Category.SE, (int)SeType.AWAWA			, "vo_19_01"				)},
				{(int)SeType.KOIKOI			,new SoundData(Category.SE, (int)SeType.KOIKOI			, "vo_20_01"				)},
				{(int)SeType.AGARI			,new SoundData(Category.SE, (int)SeType.AGARI			, "vo_21_01"				)},
				{(int)SeType.CAT				,new SoundData(Category.SE, (int)SeType.CAT				, "vo_cat"				)},
				{(int)SeType.DOG				,new SoundData(Category.SE, (int)SeType.DOG				, "vo_dog"				)},
				{(int)SeType.COW				,new SoundData(Category.SE, (int)SeType.COW				, "vo_cow"				)},
				{(int)SeType.BIRD				,new SoundData(Category.SE, (int)SeType.BIRD			, "vo_bird"				)},
			}
		}
	};

	// サウンドソース
	private AudioSource sourceBgm;
	/// <summary>
	/// Jingles and effects both play through this one source.
	/// </summary>
	private AudioSource sourceSe;

	// BGMのフェード中か
	private bool bgmFade;
	
	// BMG再生中か
	private bool playBgmFlg;

	// SE再生中か
	private bool playSeFlg;

	// サウンド再生の設定
	private bool playAllFlg;
	
	/// <summary>
	/// インスタンス取得、なければ作成
	/// </summary>
	public static SoundManager instance {
		get {
			// The first access builds a GameObject kept across scene loads, adds this component
			// and runs Init, which reads values from OptionData.instance.
			if (_instance == null) {
				var obj = new GameObject {
					name = "SoundManager"
				};
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<SoundManager> ();
				_instance.Init ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init() {
		// AudioSourceの作成
		sourceBgm = CreateAudioSource ("bgm");
		// The play flags are copied once here; later option changes reach this class only through
		// the SetPlayFlg methods.
		sourceSe = CreateAudioSource ("se");
		bgmFade = false;
		playAllFlg = (bool)OptionData.instance.GetOptionParam (OptionData.OptionType.SOUND);
		playBgmFlg = (bool)OptionData.instance.GetOptionParam (OptionData.OptionType.BGM);
		playSeFlg = (bool)OptionData.instance.GetOptionParam (OptionData.OptionType.SE);
		prevBgmType = BgmType.NONE;
	}

	//-------------------------------------------------------------------------BGM

	/// <summary>
	/// 前回再生していたBGM情報
	/// </summary>
	public BgmType prevBgmType{ get; private set; }
	
	/// <summary>
	/// BGMを再生
	/// </summary>
	/// <param name="type">タイプ</param>
	/// <param name="fadeTime">フェード秒数</param>
	public void PlayBgm(BgmType type, float fadeTime = 0.75f) {

		// 音再生OFFなら何もしない
		if (!playBgmFlg || !playAllFlg) {
			// With music switched off nothing changes, not even prevBgmType.
			return;
		}

		var clip = GetAudioClip (Category.BGM, (int)type);
		// prevBgmType is recorded before the clip check, so a type with no clip, such as NONE, is
		// still stored.
		prevBgmType = type;
		if (clip == null) {
			if (Debug.isDebugBuild) Debug.Log ("PlayBgm clip null type:" + type);
			return;
		}

		// 前回の曲をフェードアウト
		bool fadeFlg = false;
		var volume = 1.0f * GetVolumeScaleBGM ();
		// The gameObject test uses Unity's object truth check, so a source whose object has been
		// destroyed skips the fade logic.
		if (sourceBgm != null && sourceBgm.gameObject && sourceBgm.isPlaying) {
			// While StopBgm is fading out the same track, the fade-out is cancelled and the track
			// fades back in.
			if (bgmFade && sourceBgm.clip == clip) {
				var fadeTween = sourceBgm.GetComponent<MyTween> ();
				if (fadeTween != null) fadeTween.Clear ();
				bgmFade = false;
				// The volume rises from wherever the abandoned fade-out left it.
				FadeBgm (fadeTime, volume, null);
				return;
			}
			// While StopBgm is fading out another track, fadeFlg stays false and the no-fade
			// branch below swaps the clip at once.
			if (!bgmFade) {
				// When the same clip is already playing, it only fades up if the volume is below
				// the target, so a repeat call leaves full-volume music alone.
				if (sourceBgm.clip == clip) {
					// 現在の曲と再生しようとしているクリップが同じならフェードインのみ行う
					if (sourceBgm.volume < 1.0f * GetVolumeScaleBGM ()) FadeBgm (fadeTime, 1.0f * GetVolumeScaleBGM (), null);
					return;
				} else {
					// A different clip takes the cross-fade path: fade to zero, swap clips, then
					// fade in. With the default 0.75 seconds this takes 1.5 seconds in all.
					fadeFlg = true;
				}
			}
		}

		if (fadeFlg) {
			// The swap waits for the fade-out tween's OnFinish, so the new clip starts at volume 0
			// and rises to the scaled volume over fadeTime.
			FadeBgm (fadeTime, 0f, delegate() {
				// 次の曲を再生
				sourceBgm.Stop ();
				sourceBgm.clip = clip;
				sourceBgm.loop = true;
				sourceBgm.Play ();
				// フェードイン
				FadeBgm (fadeTime, volume, null);
			});
		} else {
			// フェードなしの場合はフェード処理があれば停止する
			if (sourceBgm.clip != clip) {
				var tween = sourceBgm.GetComponent<MyTween> ();
				if (tween != null) tween.Clear ();
				// bgmFade is reset along with the cleared tween because the new clip starts at the
				// full scaled volume at once.
				bgmFade = false;
				sourceBgm.Stop ();
				sourceBgm.clip = clip;
				sourceBgm.volume = volume;
				sourceBgm.loop = true;
				sourceBgm.Play ();
			}
		}
	}
	
	/// <summary>
	/// BGMを停止
	/// </summary>
	/// <param name="fadeTime">フェード秒数</param>
	public void StopBgm(float fadeTime = 0f) {
		if (sourceBgm != null && sourceBgm.gameObject) {
			// A zero fadeTime stops at once, and only if something is playing. The clip is nulled
			// so that a later PlayBgm of the same type takes the start branch, since a stopped
			// source still holding that clip would match nothing there.
			if (fadeTime == 0f) {
				if (sourceBgm.isPlaying) {
					sourceBgm.Stop ();
					sourceBgm.clip = null;
				}
			} else {
				// フェードで消す
				bgmFade = true;
				FadeBgm (fadeTime, 0f, delegate() {
					bgmFade = false;
					sourceBgm.Stop ();
					sourceBgm.clip = null;
				});
			}
		}
	}

	/// <summary>
	/// BGMをフェード
	/// </summary>
	/// <param name="fadeTime">フェードにかかる時間</param>
	/// <param name="volumeTo">到達するボリューム</param>
	/// <param name="onFinish">終了時コールバック</param>
	private void FadeBgm(float fadeTime, float volumeTo, System.Action onFinish = null) {
		// Each call adds a new MyTween on the source's object. A null onFinish is simply added to
		// the event, which C# allows.
		if (sourceBgm != null && sourceBgm.gameObject) {
			var tween = MyTween.Add (sourceBgm.gameObject, fadeTime, 0f, MyTween.Loop.ONCE);
			tween.Tween (sourceBgm, "volume", volumeTo, MyTween.EaseLiner);
			tween.OnFinish += onFinish;
		}
	}

	/// <summary>
	/// BMGを瞬間的にフェードアウト
	/// 音が途切れてしまうのを回避するため
	/// </summary>
	/// <param name="fadeTime">フェードアウトにかかる時間</param>
	public void MuteBgm(float fadeTime) {
		// Fades to zero without stopping or clearing the clip. A later PlayBgm of the same track
		// therefore still sees it playing and fades it back up.
		FadeBgm (fadeTime, 0f);
	}


	//-------------------------------------------------------------------------SE

	/// <summary>
	/// ジングルを再生
	/// </summary>
	/// <param name="type">タイプ</param>
	/// <param name="volume">ボリューム</param>
	/// <param name="delay">再生までの遅延時間</param>
	/// <param name="oneShotFlg">音の重複を許可する</param>
	public void PlayJingle(JingleType type, float volume = 1.0f, float delay = 0f, bool oneShotFlg = true) {
		// 音再生OFFなら何もしない
		if (!playSeFlg || !playAllFlg) {
			// Jingles follow the SE flag; there is no separate jingle switch.
			return;
		}

		var clip = GetAudioClip (Category.JINGLE, (int)type);
		if (clip == null) {
			if (Debug.isDebugBuild) Debug.Log ("PlayJingle clip null type:" + type);
			return;
		}
		// The caller's volume is multiplied by the SE scale, so 0.5 at a scale of 0.6 plays at
		// 0.3.
		volume *= GetVolumeScaleSE ();
		PlayJinglSe (clip, volume, delay, oneShotFlg);
	}

	/// <summary>
	/// 効果音を再生
	/// </summary>
	/// <param name="type">タイプ</param>
	/// <param name="volume">ボリューム</param>
	/// <param name="delay">再生までの遅延時間</param>
	/// <param name="oneShotFlg">音の重複を許可する</param>
	public void PlaySe(SeType type, float volume = 1.0f, float delay = 0f, bool oneShotFlg = true) {
		// 音再生OFFなら何もしない
		if (!playSeFlg || !playAllFlg) {
			return;
		}

		var clip = GetAudioClip (Category.SE, (int)type);
		if (clip == null) {
			if (Debug.isDebugBuild) Debug.Log ("PlayerSe clip null type:" + type);
			return;
		}
		volume *= GetVolumeScaleSE ();
		PlayJinglSe (clip, volume, delay, oneShotFlg);
	}

	/// <summary>
	/// 効果音
	/// </summary>
	/// <param name="clip">クリップ</param>
	/// <param name="volume">ボリューム</param>
	/// <param name="delay">再生までの遅延時間</param>
	/// <param name="oneShotFlg">音の重複を許可する</param>
	private void PlayJinglSe(AudioClip clip, float volume = 1.0f, float delay = 0f, bool oneShotFlg = true) {
		// 遅延再生
		if (delay != 0) {
			// Any nonzero delay goes through the coroutine. The flags were checked and the volume
			// fixed at call time, before the wait.
			StartCoroutine (PlaySeDelay (clip, volume, delay, oneShotFlg));
		} else {
			// すぐ再生
			if (oneShotFlg) {
				// 重複可能
				sourceSe.PlayOneShot (clip, volume);
			} else {
				// 重複不可能ならば、止めて鳴らす。
				sourceSe.Stop ();
				sourceSe.clip = clip;
				sourceSe.volume = volume;
				sourceSe.loop = false;
				sourceSe.Play ();
			}
		}
	}

	/// <summary>
	/// 遅延再生
	/// </summary>
	/// <param name="clip">The clip.</param>
	/// <param name="volume">Volume.</param>
	/// <param name="delay">Delay.</param>
	/// <param name="oneShotFlg">If set to <c>true</c> allow overlapping.</param>
	private IEnumerator PlaySeDelay(AudioClip clip, float volume, float delay, bool oneShotFlg) {
		// The coroutine runs on this persistent manager, so a scene change during the wait does
		// not stop it.
		yield return new WaitForSeconds (delay);
		if (oneShotFlg) {
			// 重複可能
			sourceSe.PlayOneShot (clip, volume);
		} else {
			// 重複不可能ならば、止めて鳴らす。
			sourceSe.Stop();
			sourceSe.clip = clip;
			sourceSe.volume = volume;
			sourceSe.loop = false;
			sourceSe.Play ();
		}
	}

	//-------------------------------------------------------------------------
	// リソース関係
	//-------------------------------------------------------------------------
	/// <summary>
	/// リソース取得
	/// </summary>
	/// <returns>取得したオーディオクリップ</returns>
	/// <param name="category">カテゴリ</param>
	/// <param name="type">タイプ</param>
	private AudioClip GetAudioClip(Category category, int type) {
		// 取得カテゴリはデータに含まれているか
		if(!dicAudioClip.ContainsKey(category)){
			if (Debug.isDebugBuild) Debug.Log ("GetAudioClip none category:" + category);
			return null;
		}

		// 取得データは含まれているか
		if(!SOUND_DATA.ContainsKey(category) || !SOUND_DATA[category].ContainsKey(type)){
			if (Debug.isDebugBuild) Debug.Log ("GetAudioClip none constants category:" + category + " type:" + type);
			return null;
		}

		// 取得データがなければロード
		if (!dicAudioClip [category].ContainsKey (type) || dicAudioClip [category] [type] == null) {
			// Example: SE SELECT resolves to Sounds/SE/se_decide02.
			string resourcesPath = LOAD_RES_PATH + CATEGORY_PATH[category] + SOUND_DATA[category][type].resName;
			// A failed load stores null in the cache, so the next request tries again.
			dicAudioClip [category][type] = Resources.Load<AudioClip> (resourcesPath);

			// 取得できない場合はnullを返す
			if (dicAudioClip [category] [type] == null) {
				if (Debug.isDebugBuild) Debug.Log ("GetAudioClip load null category:" + category + " type:" + type + " resName:" + SOUND_DATA [category] [type].resName);
				return null;
			}
		}
			
		return dicAudioClip [category] [type];
	}


	/// <summary>
	/// サウンド用のGameObject作成
	/// </summary>
	/// <returns>The audio source.</returns>
	private AudioSource CreateAudioSource(string name){
		// Each source is parented under the manager object, so it goes wherever the manager goes.
		var obj = new GameObject ("AudioSource" + name);
		obj.transform.SetParent (this.gameObject.transform);
		DontDestroyOnLoad (obj);
		return obj.AddComponent <AudioSource>();
	}

	// BGMが再生中かどうかの取得
	public bool isBgmPlaying() {
		return sourceBgm.isPlaying;
	}

	// SEが再生中かどうかの取得
	public bool isSePlaying() {
		return sourceSe.isPlaying;
	}

	/// <summary>
	/// サウンド再生の設定
	/// </summary>
	/// <param name="playAllFlg">サウンド再生を行うかどうか</param>
	public void SetPlayFlgAll(bool playAllFlg, BgmType type = BgmType.NONE) {
		// The current channel flags are re-applied so the master switch reaches both channels.
		// Turning it off stops music with a short fade and cuts effects. Turning it on plays the
		// given BGM type; with the default NONE that finds no clip and plays nothing.
		this.playAllFlg = playAllFlg;
		SetPlayFlgBgm (playBgmFlg, type);
		SetPlayFlgSe (playSeFlg);
	}

	/// <summary>
	/// BGM再生の設定
	/// </summary>
	/// <param name="playBgmFlg">BGM再生を行うかどうか</param>
	public void SetPlayFlgBgm(bool playBgmFlg, BgmType type = BgmType.NONE) {
		this.playBgmFlg = playBgmFlg;
		if (!playBgmFlg || !playAllFlg) {
			// Stopping uses a 0.15 second fade, while switching music back on plays the given type
			// with a 0.75 second fade.
			if (isBgmPlaying ()) StopBgm (0.15f);
		} else {
			PlayBgm (type, 0.75f);
		}
	}

	/// <summary>
	/// SE再生の設定
	/// </summary>
	/// <param name="playSeFlg">SE再生を行うかどうか</param>
	public void SetPlayFlgSe(bool playSeFlg) {
		this.playSeFlg = playSeFlg;
		if (!playSeFlg || !playAllFlg) {
			// Effects are cut at once, with no fade.
			if (isSePlaying ()) {
				sourceSe.Stop ();
				sourceSe.clip = null;
			}
		}
	}

	/// <summary>
	/// シーンチェンジ時にロードするサウンドの更新
	/// </summary>
	public void RefreshLoadBgm(string prevSceneName, string nextSceneName) {
		// 誤っているBGMの物は破棄して別のBGMを読む
		var removeList = new List<int> ();
		// Only BGM types already in the cache are visited. Kept entries are reloaded if their clip
		// is null, and the rest are dropped. Types never cached are not loaded here. Removal waits
		// for the second loop because changing the key set during foreach would throw.
		foreach (var loadType in dicAudioClip[Category.BGM].Keys) {
			if (SOUND_DATA [Category.BGM] [loadType].loadSceneList == null || SOUND_DATA [Category.BGM] [loadType].loadSceneList.Contains (nextSceneName)) {
				GetAudioClip (Category.BGM, loadType);
			} else {
				removeList.Add (loadType);
			}
		}
		foreach (var removeData in removeList) {
			dicAudioClip [Category.BGM].Remove (removeData);
		}
	}

	/// <summary>
	/// ロードしたリソースを解放する
	/// </summary>
	public void ClearLoadResource(Category category = Category.NONE, int type = 0) {
		// Category.NONE clears every category. Type 0, each type enum's NONE, clears the whole
		// given category, and any other type removes one entry. Cleared clips are loaded again by
		// GetAudioClip on the next play.
		if (category == Category.NONE) {
			foreach (Category getCategory in dicAudioClip.Keys) {
				dicAudioClip [getCategory].Clear();
			}
		} else {
			if (type == 0) {
				dicAudioClip [category].Clear ();
			} else {
				if (dicAudioClip [category].ContainsKey (type)) {
					dicAudioClip [category].Remove (type);
				}
			}

		}
	}

	/// <summary>
	/// ボリューム設定
	/// </summary>
	public void SetVolumeBGM() {
		// Applies the current option level at once, with no fade.
		sourceBgm.volume = 1.0f * GetVolumeScaleBGM ();
	}
	/// <summary>
	/// ボリューム設定
	/// </summary>
	public void SetVolumeSE() {
		sourceSe.volume = 1.0f * GetVolumeScaleSE ();
	}
	/// <summary>
	/// ボリューム値取得
	/// </summary>
	private float GetVolumeScaleBGM() {
		// The option index starts at zero, so for indices 0 to count-1 the scale runs from 1/count
		// up to 1. With five entries, index 2 gives 3/5 = 0.6.
		float scale = (int)OptionData.instance.GetOptionParam (OptionData.OptionType.BGM_VOLUME) + 1; // 0オリジンなので１足す
		return scale / OptionData.SOUND_VOLUME_SELECT_LIST.Count;
	}
	/// <summary>
	/// ボリューム値取得
	/// </summary>
	private float GetVolumeScaleSE() {
		float scale = (int)OptionData.instance.GetOptionParam (OptionData.OptionType.SE_VOLUME) + 1; // 0オリジンなので１足す
		return scale / OptionData.SOUND_VOLUME_SELECT_LIST.Count;
	}

	/// <summary>
	/// サウンドカテゴリ種類
	/// </summary>
	public enum Category{
		/// <summary>
		/// NONE has no folder or cache entry. ClearLoadResource uses it to mean every category.
		/// </summary>
		NONE,
		BGM,
		JINGLE,
		SE,
	}

	/// <summary>
	/// BGM種類
	/// </summary>
	public enum BgmType{
		/// <summary>
		/// Each type's integer value is its key in SOUND_DATA and in the cache; NONE has no entry,
		/// so playing it finds no clip.
		/// </summary>
		NONE,
		TITLE,
		GAME_01,
		OTHER
	}


	/// <summary>
	/// Jingleサウンド用種類
	/// </summary>
	public enum JingleType{
		NONE,
		EFFECT,
		KOIKOI,
		WIN,
		LOSE
	}

	/// <summary>
	/// SEサウンド用種類
	/// </summary>
	public enum SeType{
		NONE,
		SELECT,
		CANCEL,
		DEAL,
		TAKE_OUT_CARD,
		TAKE_OUT_CARD_STRONG,
		SCROLL,
		COUNT,
		KIRAN,
		HI,
		GET,
		GOOD,
		SURPRISE,
		CHICKEN,
		UEN,
		SHOBON,
		GEGE,
		EHHEN,
		PUNPUN,
		NIYARI,
		CHU,
		DOKIDOKI,
		GANBARE,
		AHAHA,
		YABAI,
		MISSTTA,
		BYEBYE,
		ARIGATOUGOZAIMASHITA,
		ARIGATOU,
		YOROSIKU,
		ITADAKI,
		GOMENNE,
		AWAWA,
		KOIKOI,
		AGARI,
		CAT,
		DOG,
		COW,
		BIRD
	}

	/// <summary>
	/// Describes one sound: its category, integer type and resource file name. For BGM it also
	/// lists the scenes in which RefreshLoadBgm keeps the sound cached; a null list means every
	/// scene.
	/// </summary>
	public class SoundData{
		
		public Category category{ get; private set; }
		public int type{ get; private set; }
		public string resName{ get; private set; }
		public List<string> loadSceneList{ get; private set; }
		
		public SoundData(Category category, int type, string resName, List<string> loadSceneList = null){
			this.category = category;
			this.type = type;
			this.resName = resName;
			this.loadSceneList = loadSceneList;
		}

		/// <summary>
		/// Uses the same test RefreshLoadBgm checks directly on loadSceneList: a null list passes,
		/// and otherwise the scene name must match an entry exactly.
		/// </summary>
		public bool CheckLoadScene(string sceneName) {
			if (loadSceneList == null) {
				// 設定がないものは常にロード
				return true;
			}
			return loadSceneList.Contains (sceneName);
		}
	}

}
