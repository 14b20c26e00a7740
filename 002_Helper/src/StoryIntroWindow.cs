using UnityEngine;

/// <summary>
/// Окно вступительного ролика, представленного в виде слайдшоу.
/// </summary>
public class StoryIntroWindow : UIWindow
{
	/// <summary>
	/// Фон окна, размер которого подстраивается под фактическую ширину и высоту экрана в логических пикселах.
	/// </summary>
	public UISprite Shadow;

	/// <summary>
	/// Коллайдер, который отлавливает наажатие по окну.
	/// </summary>
	public UICollisionControl CollisionControl;

	/// <summary>
	/// Данные ролика для основной карты.
	/// </summary>
	public UIStoryIntroData PrimaryStoryData;

	/// <summary>
	/// Данные ролика для дополнительной карты.
	/// </summary>
	public UIStoryIntroData SecondaryStoryData;

	/// <summary>
	/// Источник реплик героя.
	/// </summary>
	public AudioSource VoiceOverSource;

	/// <summary>
	/// Статическая ссылка на себя для доступа к окну после открытия.
	/// </summary>
	public static StoryIntroWindow Instance;

	/// <summary>
	/// Действие, выполняемое при закрытии окна вступительного ролика.
	/// </summary>
	public static System.Action OnClosed = null;

	/// <summary>
	/// Данные ролика в зависимости от типа карты.
	/// </summary>
	private UIStoryIntroData Data;

	/// <summary>
	/// Точка времени, начиная с которой будет произведено затухание основного слоя музыки ролика и фоновых звуков.
	/// </summary>
	private float soundsFadeoutStartTime;

	/// <summary>
	/// Индекс текущей страницы в слайдшоу.
	/// </summary>
	private int currentPage;

	/// <summary>
	/// Pages of both maps are hidden up front, and only the set for the current map is played. Data
	/// stays null for any map type other than PRIMARY or SECONDARY, so Start would then throw.
	/// </summary>
	protected override void Awake()
	{
		#region Базовый класс
		base.Awake();
		#endregion

		Shadow.width = UIRoot.Root.activeWidth + 4;			// +4, чтобы перекрыть 2px края на всех сторонах
		Shadow.height = UIRoot.Root.activeHeight + 4;
		UI.ResizeBoxCollider(CollisionControl.BoxCollision, Shadow.width, Shadow.height);
		CollisionControl.onClickAction = onClick;

		for (int i = 0; i < PrimaryStoryData.Pages.Length; i++)
			PrimaryStoryData.Pages[i].Hide();
		for (int i = 0; i < SecondaryStoryData.Pages.Length; i++)
			SecondaryStoryData.Pages[i].Hide();

        MapTypes mapType = Useful.GetCurrentMapType();
		switch (mapType)
		{
			case MapTypes.PRIMARY: Data = PrimaryStoryData; break;
			case MapTypes.SECONDARY: Data = SecondaryStoryData; break;
		}

		// Other objects use this reference to close the window; OnDestroy clears it.
		Instance = this;		// ссылка нужна, чтобы окно можно было закрыть из другого объекта
	}

	private void Start()
	{
		// With no pages the window closes at once without animation, so OnClosed still fires.
		if (Data.Pages.Length == 0)
			Close(AnimationTypes.NONE);
		else
			openPage();
	}

	protected override void OnDestroy()
	{
		#region Базовый класс
		base.OnDestroy();
		#endregion

		Instance = null;
	}

	protected override void Update()
	{
		#region Базовый класс
		base.Update();
		#endregion

		// Начать затухание основного слоя музыки ролика и фонового звука последней и предпоследней страниц
		if (soundsFadeoutStartTime != 0 && Time.realtimeSinceStartup >= soundsFadeoutStartTime)
		{
			if (Data.Pages.Length > 0)
				Data.Pages[Data.Pages.Length - 1].StartAudioFade(true, Data.SoundsFadeDuration);
			if (Data.Pages.Length > 1)
				Data.Pages[Data.Pages.Length - 2].StartAudioFade(false, Data.SoundsFadeDuration);
			soundsFadeoutStartTime = 0f;
		}
	}

	public override void OnAndroidBackButtonClick()
	{
		onClick();
	}

	/// <summary>
	/// Запущено ли воспроизведение реплик героя.
	/// </summary>
	public bool IsVoiceOverPlaying()
	{
		return VoiceOverSource != null && VoiceOverSource.isPlaying;
	}

	/// <summary>
	/// Запустить воспроизведение указанного клипа из источника реплик героя.
	/// </summary>
	public void PlayVoiceOver(AudioClip clip)
	{
		if (VoiceOverSource != null && clip != null)
		{
			VoiceOverSource.clip = clip;
			VoiceOverSource.Play();
		}
	}

	/// <summary>
	/// Остановить воспроизведение реплик героя.
	/// </summary>
	public void StopVoiceOver()
	{
		if (VoiceOverSource != null)
			VoiceOverSource.Stop();
	}

	/// <summary>
	/// Показать очередную страницу слайдшоу вступительного ролика.
	/// </summary>
	private void openPage()
	{
		// Only the last page gets the callback that reports when the intro ends, so the fade can
		// be timed from it.
		System.Action<float> onLastSlideShowCallback = null;
		if (currentPage == Data.Pages.Length - 1)
			onLastSlideShowCallback = onLastSlideShow;

		Data.Pages[currentPage].StartSlideShow(onSlideShowFinished, onLastSlideShowCallback);
		// After this, currentPage points one past the page that is playing. onClick relies on that
		// with currentPage - 1.
		currentPage++;
	}

	/// <summary>
	/// Реакция на окончание слайдшоу.
	/// </summary>
	private void onSlideShowFinished ()
	{
		if (currentPage < Data.Pages.Length)
			openPage();
		else
			Close(AnimationTypes.NONE);
	}

	/// <summary>
	/// Реакция на окончание слайдшоу последней страницы.
	/// </summary>
	private void onLastSlideShow(float introFinishTime)
	{
		// Example: the intro ends at 20.0 s and the fade lasts 3 s, so the fade starts at 17.0 s
		// of real time. A zero duration schedules no fade.
		if (Data.SoundsFadeDuration > 0)
			soundsFadeoutStartTime = introFinishTime - Data.SoundsFadeDuration;
	}

	/// <summary>
	/// Реакция на щелчок по окну.
	/// </summary>
	private void onClick()
	{
		// currentPage - 1 is the page now playing. Before the first openPage this is -1, which
		// passes the check and would index out of range.
		if (currentPage - 1 < Data.Pages.Length)
		{
			UIStoryIntroPage page = Data.Pages[currentPage - 1];
			page.Skip();
		}
	}

	/// <summary>
	/// Подстроиться под новое разрешение экрана.
	/// </summary>
	protected override void onScreenResize()
	{
		// Unlike Awake, no 4 px margin is added here.
		Shadow.width = UIRoot.Root.activeWidth;
		Shadow.height = UIRoot.Root.activeHeight;
		UI.ResizeBoxCollider(CollisionControl.BoxCollision, Shadow.width, Shadow.height);
		#region Базовый класс
		base.onScreenResize();
		#endregion
	}

	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			// The callback is handed to the window manager to run after the close animation, then
			// cleared so it runs once.
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		#region Базовый класс
		base.Close(animationType);
		#endregion
	}
}
