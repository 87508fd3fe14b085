/*
 * One step whose step_kind, 1 for story or 2 for modal, goes with storyVO or modal_name.
 */
namespace Jalriren.VO {
    public class StepVO {
        public enum STEP_KIND {
            STORY = 1,
            MODAL = 2
        }
        public int step_kind;
        public StoryVO storyVO;
        public string modal_name;
        public string target_name;
    }
}
