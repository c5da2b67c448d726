/*
 * Humanoid controller that takes all its behaviour from KinematicCharacterController.
 */
using KinematicCharacterController;

namespace IXNOREN.Input {
    public class HumanoidCharacterController : KinematicCharacterController {

    }
}
