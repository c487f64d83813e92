/*
 * Task that keeps UI disabled until FadeManager reports that the fade-in has finished. It then
 * restores UI state and opens the menu status bar.
 */
using UnityEngine;

namespace FieldTask {
public class FieldTaskAppearEvent : TaskBase {

	public FieldTaskAppearEvent() {
		
	}


	public override bool Begin() {
		// in.
		UIStateController.PushAndDisable();

		return true;
	}

	public override bool Loop() {
		// フィードインが終わるまで待つ.
		bool is_faded = FadeManager.IsFadedIn();
		
		return is_faded;
	}

	public override bool End() {
		// out.
		UIStateController.PopState();

		var status_bar = AbstractManager<MenuStatusBar>.GetInstance();
		status_bar.Open();

		return true;
	}
}

}	// FieldTask.
