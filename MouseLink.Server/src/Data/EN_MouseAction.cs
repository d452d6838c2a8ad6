/*
 * Lists mouse actions per button; Wheel is 6, so members run 0 through 15 in order.
 */
namespace MouseLink.Server.Data
{
    public enum EN_MouseAction
    {
        LeftClick, LeftDown, LeftUp,
        RightClick, RightDown, RightUp,
        Wheel = 6,
        MiddleClick, MiddleDown, MiddleUp,
        XButton1Click, XButton1Down, XButton1Up,
        XButton2Click, XButton2Down, XButton2Up,
    }
}
