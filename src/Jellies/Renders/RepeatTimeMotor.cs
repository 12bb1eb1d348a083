/*
 * Caches shader property IDs in Setup, and on each Tick publishes global shader floats that cycle
 * with Time.time at several rates. Setup must run before Tick.
 */
using UnityEngine;

    /// <summary>
    /// 己のシェーダーRepeatTimeを管理するクラスです。
    /// シェーダーから参照される
    /// </summary>
    public class RepeatTimeMotor : SubComponent
    {
        private int _RepeatTime;
        private int _RepeatTime01;
        private int _RepeatTimeSkyQuad;
        private int _RepeatTimePI;
        private int _RepeatTime2;
        private int _RepeatTime5;


        public override void Setup()
        {
            _RepeatTime = Shader.PropertyToID("_RepeatTime");
            _RepeatTime01 = Shader.PropertyToID("_RepeatTime01");
            _RepeatTimeSkyQuad = Shader.PropertyToID("_RepeatTimeSkyQuad");
            _RepeatTimePI = Shader.PropertyToID("_RepeatTimePI");
            _RepeatTime2 = Shader.PropertyToID("_RepeatTime2");
        }

        public override void Tick()
        {
            // Each value wraps into [0, 1) or [0, 2π). At Time.time = 12.5 this gives 0.5 here,
            // 0.25 for _RepeatTime01, 0.4125 for the sky value and 0.25 for _RepeatTime2.
            Shader.SetGlobalFloat(_RepeatTime, Mathf.Repeat(Time.time, 1));
            Shader.SetGlobalFloat(_RepeatTime01, Mathf.Repeat(Time.time * 0.1f, 1));
            Shader.SetGlobalFloat(_RepeatTimeSkyQuad, Mathf.Repeat(Time.time * 0.033f, 1));
            Shader.SetGlobalFloat(_RepeatTime2, Mathf.Repeat(Time.time * 0.5f, 1));
            Shader.SetGlobalFloat(_RepeatTimePI, Mathf.Repeat(Time.time, Mathf.PI*2));
        }
    }
