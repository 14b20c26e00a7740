using UnityEngine;

/// <summary>
/// The overlay shown while a blocking craft or a construction runs: the player waits, sees the
/// progress and may cancel (a construction is paused instead). With craft speed-up allowed in the
/// settings, game time runs faster meanwhile. It closes itself when the work is done.
/// </summary>
public class CraftController : CachedMonoBehaviour
{
	public static CraftController Instance { get; private set; }

	public UICustomButton CraftCancelButton;
	public UICustomProgressBar ProgressBar;
	/// <summary>
	/// Time scale used while the craft is sped up.
	/// </summary>
	public float SpeedupTimeScale = 4f;

	private RecipeData recipe;
	private ConstructionPlaceholder placeholder;
	private float totalTime;

	public bool IsCraftSpeedup
	{
		get { return GlobalPlayerData.S.Settings.AllowCraftSpeedup; }
	}

	public static void AddToScene(RecipeData recipe, ConstructionPlaceholder placeholder = null)
	{
		if (Instance != null || recipe == null)
			return;
		Instance = UI.AddUIObject<CraftController>(UICamera.list[0].CachedGameObject, "UI/Global/CraftController");
		if (Instance == null)
			return;
		Instance.recipe = recipe;
		Instance.placeholder = placeholder;
		Instance.totalTime = Mathf.Max(0.01f, recipe.GetActualCraftTime(1f));
	}

	private void Start()
	{
		if (CraftCancelButton != null)
			CraftCancelButton.onClickAction = onCraftCancelButtonClick;
	}

	/// <summary>
	/// Seconds of work left; negative once nothing of this craft remains.
	/// </summary>
	private float getTimeLeft()
	{
		if (!GameClient.HasPlayer || recipe == null)
			return -1f;
		if (placeholder != null)
			return placeholder.IsConstructionInProgress() && !placeholder.IsCraftPaused && isPlaceholderAlive() ? placeholder.TTL : -1f;
		if (!GameClient.player.CraftedItemsMap.ContainsKey(recipe.ID))
			return -1f;
		float speedMultiplier;
		return GameClient.player.GetCraftTime(recipe, out speedMultiplier);
	}

	private bool isPlaceholderAlive()
	{
		for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
		{
			if (ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder == placeholder)
				return true;
		}
		return false;
	}

	private void Update()
	{
		float timeLeft = getTimeLeft();
		if (timeLeft < 0f)
		{
			Destroy(CachedGameObject);
			return;
		}

		if (ProgressBar != null)
			ProgressBar.SetProgress(1f - Mathf.Clamp01(timeLeft / totalTime), 0f, 1f, false);

		if (IsCraftSpeedup)
			Time.timeScale = SpeedupTimeScale;
	}

	private void onCraftCancelButtonClick(UICustomButton button)
	{
		if (placeholder != null)
		{
			if (HUD.Instance != null)
				HUD.Instance.PauseConstruction(placeholder);
			else
				placeholder.IsCraftPaused = true;
		}
		else if (recipe != null)
		{
			if (HUD.Instance != null)
				HUD.Instance.CancelQTE(recipe.ID);
			else if (GameClient.HasPlayer)
				GameClient.player.CancelItemCraft(recipe.ID);
		}
		Destroy(CachedGameObject);
	}

	private void OnDestroy()
	{
		if (IsCraftSpeedup)
			Time.timeScale = 1f;
		if (Instance == this)
			Instance = null;
	}
}
