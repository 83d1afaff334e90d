/*
 * Declares the callbacks an option screen needs from its host. These cover the UI panel, the help,
 * message and inherit dialogs, the dialog fade, starting a connection, click detection, state
 * changes and a debug purchase hook.
 */
using System;

/// <summary>
/// オプション画面のイベントリスナー
/// </summary>
public class OptionEventListner
{
	public interface EventListner
	{
		// UIのパネルを渡す
		UIPanel GetUIPanel();
		// ヘルプダイアログを表示する
		void ShowHelpDialog(Constants.HelpIndex helpIndex);
		// メッセージダイアログを表示する
		void ShowMessageDialog(string msg);
		// 引継ぎダイアログを表示する
		void ShowInherit();
		// ダイアログフェードを表示する
		void ShowDialogFade();
		// ダイアログフェードを非表示にする
		void HideDialogFade();
		// 通信を開始する
		void SetConnectState(ConnectObject connector, Action onConnectFinish, string msg = "");
		// クリック判定を切り替える
		void SetHitEnable(bool enabled);
		// 状態を変える
		void SetChangeState(OptionController.State nextState);
		// デバッグ：課金アイテムの消費
		void OnDebugPuchaseConsume(string productCode);
	}
}
