/*
 * Shows the frame rate and memory use in the sibling Text, refreshed about once per second. When
 * it starts, it also caps the app at 30 frames per second.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine.Profiling;

namespace Jalriren.LocalDebug
{
    [RequireComponent(typeof(Text))]
    public class FpsMeasure : MonoBehaviour
    {
        private Text _text;

        private int _frameCount = 0;
        private float _nextTime = 0.0f;

	    void Start () {
            _text = gameObject.GetComponent<Text>() as Text;
            Assert.IsNotNull(_text);

            _nextTime = Time.time + 1f;
            Application.targetFrameRate = 30;
	    }
	
	    void Update () {
            _frameCount++;

            // The deadline advances by exactly one second instead of resetting from the current
            // time. After a 3-second stall, the next frames each pass this check until it catches
            // up, showing small counts.
            if (Time.time >= _nextTime)
            {
                uint mono_used = Profiler.GetMonoUsedSize();
                uint mono_total = Profiler.GetMonoHeapSize();
                uint total_used = Profiler.GetTotalAllocatedMemory();
                uint total_total = Profiler.GetTotalReservedMemory();

                // Sizes are divided by 1024 with integer truncation. Each percentage is used over
                // reserved, computed in double.
                string text = string.Format("FPS\t\t: " + _frameCount + "\n" +
                                            "mono\t:{0}/{1} kb({2:f1}%)\n" +
                                            "total\t\t:{3}/{4} kb({5:f1}%)\n",
                                            mono_used / 1024, mono_total / 1024, 100.0 * mono_used / mono_total,
                                            total_used / 1024, total_total / 1024, 100.0 * total_used / total_total);
                _text.text = text;

                _frameCount = 0;
                _nextTime++;
            }
	    }
    }
}
