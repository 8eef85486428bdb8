/*
 * Gives two timeline categories, Curio_Logos (value 0) and Curio_Locations (value 1).
 */
namespace CommonControls.Controls.MainPlayer.Timeline.Data {
    public enum CategoryEnum {
        Curio_Logos,
        Curio_Locations
    }
}
