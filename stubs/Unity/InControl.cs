// Stand-in for the InControl input library: there are no input devices here, so Setup and Update do nothing.
namespace InControl {
public static class InputManager {
    public static void Setup() { }
    public static void Update() { }
}
}
