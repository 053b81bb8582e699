/*
 * Callback delegate taking two ints, hwnd and lParam.
 */
namespace TelnoTia
{
    public delegate void CallBack(int hwnd, int lParam);
}
