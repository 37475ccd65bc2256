/*
 * Holds one language-setting callback, registered by SetThreadLanguageSetter and run on demand by
 * ApplyThreadLanguage; unset means no-op.
 */
using System;

namespace BelnoRo.Text
{
    public static class ThreadTranslator
    {
        private static Action _setThreadLanguage;

        public static void SetThreadLanguageSetter(Action setter)
        {
            _setThreadLanguage = setter;
        }

        public static void ApplyThreadLanguage()
        {
            _setThreadLanguage?.Invoke();
        }
    }
}
