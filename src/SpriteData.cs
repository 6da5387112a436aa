/*
 * Bundles an Assets.Images value with a System.Drawing Rectangle in two public, writable fields.
 */
using System.Drawing;
namespace TalnoNo
{
  public class SpriteData
  {
    public Assets.Images imageSheet;
    public Rectangle rectangle;

    public SpriteData (Assets.Images sheet, Rectangle rect)
    {
      imageSheet = sheet;
      rectangle = rect;
    }
  }
}
