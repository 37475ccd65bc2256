namespace BelnoRo.Core.Filters
{
    /// <summary>
    /// Lets a false value through only after it has lasted the reset time; each call stands for
    /// one step of the given length, and a true value restarts the time.
    /// </summary>
    public class DebounceFilter
    {
        private readonly int _resetValueMs;
        private readonly int _stepMs;
        private int _remainingMs;

        public DebounceFilter(int resetValueMs, int stepMs)
        {
            _resetValueMs = _remainingMs = resetValueMs;
            _stepMs = stepMs;
        }

        public bool DebounceValue(bool value)
        {
            if (value)
            {
                _remainingMs = _resetValueMs;
                return true;
            }

            _remainingMs -= _stepMs;
            return _remainingMs > 0;
        }
    }
}
