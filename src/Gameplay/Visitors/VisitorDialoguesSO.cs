/*
 * Asset of visitor speech lines, kept as arrays so callers can pick one line at random; the
 * defaults hold one or more lines per situation. The visitor brain shows these through its bubble
 * widget, mostly via a random pick, while the fine and drowned texts are single strings used
 * directly.
 */
using UnityEngine;

namespace BeachChaos.Gameplay.Visitors
{
    [CreateAssetMenu(fileName = "VisitorDialogues", menuName = "BeachChaos/Visitors/VisitorDialogues")]
    public class VisitorDialoguesSO : ScriptableObject
    {
        /// <summary>
        /// Returns an empty string for a null or empty array. Otherwise the integer Random.Range
        /// excludes Length, so every index from 0 to Length − 1 can come up, and a one-line array
        /// always returns that line.
        /// </summary>
        public string GetRandom(string[] lines)
        {
            if (lines == null || lines.Length == 0) return string.Empty;
            return lines[Random.Range(0, lines.Length)];
        }

        [Header("Entering / Walking")]
        public string[] ArrivedLines = new[] { "Отличное место!" };
        public string[] WalkingLines = new[] {
            "Какое тёплое солнышко! ☀\uFE0F",
            "И где тут лучший песок?",
            "Вода сегодня — просто кайф! 🌊",
            "Надо бы найти местечко почище...",
            "Ух, какой горячий песочек!",
            "Наконец-то отпуск! 🌴",
            "Пляж выглядит неплохо!",
            "Поскорее бы прилечь позагорать..."
        };

        [Header("Swimming")]
        public string[] SwimmingLines = new[] { "Водичка — просто парное молоко! 🏊", "Ух, как освежает!", "Плыву брассом к горизонту!", "Кайф! Морская вода такая чистая!" };

        [Header("Towel & Belongings")]
        public string[] TowelStolenLines = new[] { "Эй! Это мои вещи с полотенца! 😡", "Положи на место! Вор на пляже!", "Ты что, обчищаешь меня средь бела дня?!", "Охрана! Тут вещи воруют!" };

        [Header("Leaving (Rage Quit)")]
        public string[] RageQuitLines = new[] { "Ужасный пляж! Я ухожу!" };

        [Header("Rule Violations")]
        public string[] DrinkingBeerLines = new[] { "🍺 Пью пивко!" };
        public string[] PlayingMusicLines = new[] { "♫ БАСЫ НА ПОЛНУЮ ♫" };
        public string[] SwimmingForbiddenLines = new[] { "Плевать на запрет, иду плавать!" };

        [Header("Fined")]
        public string FineTemplate = "Ой, простите! Держите {0}$!";

        [Header("Whistle Reaction")]
        public string[] StoppedViolationLines = new[] { "Понял, убрал!" };
        public string[] AnnoyedByWhistleLines = new[] { "Чего свистишь?!" };

        [Header("Drowning")]
        public string[] DrowningCryLines = new[] { "ПОМОГИТЕ! ТОНУ! 🌊" };
        /// <summary>
        /// Shown once as the visitor despawns from drowning; the visitor brain has its own fallback
        /// text when no dialogues asset is set.
        /// </summary>
        public string DrownedLine = "Буль-буль... 💀";
        /// <summary>
        /// Shown when a whistle reaches a drowning visitor, just before the visitor heads for the
        /// exit.
        /// </summary>
        public string[] RescuedLines = new[] { "Уф! Спасибо, спасли! Плыву на берег!" };

        [Header("Injury")]
        public string[] InjuryLines = new[] { "АЙ! Стекло! Нога в крови! 🩸" };

        [Header("Trash Throwing")]
        public string[] TrashThrowLines = new[] {
            "Ой, уронил...",
            "Брошу тут, всё равно уберут.",
            "Да ладно, это же пляж!",
            "Мусорка далеко, полежит здесь 🗑\uFE0F",
            "Хрясь! Ой, выскользнуло..."
        };

        [Header("Sand Mound")]
        public string[] SandMoundLines = new[] {
            "Закопаю-ка тут что-то в песочек...",
            "Построил куличик из песка! 🏖\uFE0F",
            "Зарыл ноги в теплый песок...",
            "Оставлю холмик на память!"
        };

        [Header("Hidden Buried")]
        public string[] HiddenBuriedLines = new[] {
            "Ой, кажется, я что-то обронил в песок...",
            "Куда делась моя вещь?! Песок всё заглотил!",
            "Кажется, потерял тут кое-что... Ладно, потом найду",
            "Ой! Соскользнуло в песок! 💍"
        };
    }
}
