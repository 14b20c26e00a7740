using UnityEngine;

/// <summary>
/// Класс, отображающий кнопки выбора скилла на панели скиллов.
/// </summary>
public class UISkillButton : UICheckButton
{
    /// <summary>
    /// Оверлэй, обозначающий, что скилл неактивен(необходимы ресы для активации).
    /// </summary>
    [Tooltip("Оверлэй, обозначающий, что скилл неактивен(необходимы ресы для активации).")]
    public UISprite InactiveStateOverlay;

    /// <summary>
    /// Скилл, отображаемый этой кнопкой.
    /// </summary>
    public Skill CurrentSkill;
}
