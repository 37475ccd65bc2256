/*
 * Event arguments that carry only whether a BMS register read succeeded; the value is set at
 * construction.
 */
using System;

namespace BelnoRo.BMS.FENRETO
{
  public class BmsRegisterReadArgs : EventArgs
  {

    #region Init

    public BmsRegisterReadArgs(bool success)
    {
      Success = success;
    }

    #endregion Init

    public bool Success { get; private set; }
  }
}
