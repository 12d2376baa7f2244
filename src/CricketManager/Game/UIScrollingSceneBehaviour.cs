using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Основная база UI для класса Scene с возможностью скрола по контента элементов
    /// Предполагается, что система будет выдавать Для каждого элемента события
    /// </summary>
    public abstract class UIScrollingSceneBehaviour : UnitySceneBehaviour
    {
        /// <summary>
        /// Обработать UI элементы на затемнения и т.д.
        /// </summary>
        /// <param name="firstLetter">Первый для обработки</param>
        /// <param name="lastLetter">Последний для обработки</param>
        public virtual void OnProcessUiElementFade(int firstLetter, int lastLetter)
        {
        }

        /// <summary>
        /// Был выбран элемент
        /// </summary>
        /// <param name="index">Индекс</param>
        /// <param name="contentIndex">Контент индекс</param>
        public virtual void OnUiElementClicked(int index, int contentIndex)
        {
        }

        /// <summary>
        /// Установить текст для UI элемента
        /// </summary>
        /// <param name="index">Индекс</param>
        /// <param name="contentIndex">Контент индекс</param>
        public virtual void OnSetUiElementText(int index, int contentIndex)
        {
        }

        /// <summary>
        /// Инициализация первоначального(основного) цвета
        /// </summary>
        /// <param name="index">Индекс</param>
        /// <param name="initialColor">Изначальный цвет</param>
        public virtual void InitialColorAnimation(int index, out Color initialColor, out Color initialTextColor)
        {
            // Out parameters must be assigned before return, so the base hands back default colors
            // (all channels zero, fully transparent); overriding scenes supply the real starting
            // colors.
            initialColor = new Color();
            initialTextColor = new Color();
        }

        /// <summary>
        /// Применить цвета к UI элементу
        /// </summary>
        /// <param name="index">Индекс</param>
        /// <param name="backgroundColor">Цвет фона</param>
        /// <param name="textColor">Цвет текста</param>
        public virtual void OnApplyUiElementColor(int index, Color backgroundColor, Color textColor)
        {
        }

        /// <summary>
        /// Элемент контента был открыт
        /// </summary>
        public virtual void OnUiElementContentOpened()
        {
        }

        /// <summary>
        /// Открыть элемент контента
        /// </summary>
        /// <param name="contentIndex">Индекс контента</param>
        public virtual void OnOpenUiElementContent(int contentIndex)
        {
        }

        /// <summary>
        /// Элемент контента был закрыт
        /// </summary>
        /// <param name="contentIndex">Индекс контента</param>
        public virtual void OnCloseUiElementContent(int contentIndex)
        {
        }

        /// <summary>
        /// Удаление UI элемента
        /// </summary>
        public virtual void OnDelete(int contentIndex)
        {
        }

        /// <summary>
        /// Показать или Спрятать тень
        /// </summary>
        /// <param name="show">Таковая</param>
        public virtual void ProcessShadow(bool show)
        {
        }

        /// <summary>
        /// Инициализация объектов
        /// </summary>
        public virtual void OnInitUiElementContent(int contentIndex)
        {
        }
    }
}
