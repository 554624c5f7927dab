/*
 * Seven player badge kinds with explicit codes 0 through 6.
 */
namespace ServerDefinitions {
    
    public enum Badge {
        Developer = 0,
        Supporter = 1,
        Youtuber = 2,
        Administrator = 3,
        Monthly = 4,
        Friend = 5,
        Translator = 6
    }
}
