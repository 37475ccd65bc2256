namespace BelnoRo.Core.Devices.Channels.BMS
{

}
