/*
 * Holds three cheat checks that all end in OnCheatDetected: the Anti-Cheat Toolkit's
 * ObscuredCheatingDetector, started in the constructor; a scan of running processes for names
 * containing both "cheat" and "engine"; and a count of E key presses that is lowered in steps over
 * time. The process scan runs on a thread-pool task while a coroutine on the injected AsyncManager
 * polls it once per frame. Because of this, the final check and the callback both happen on
 * Unity's main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using CodeStage.AntiCheat.Detectors;
using Game.Helpers;
using Game.Managers.AsyncManager;
using UnityEngine;
using Zenject;
using Process = System.Diagnostics.Process;

namespace Game.Managers.AnticheatManager
{
    public class AntiCheatManager : ITickable
    {
        public AntiCheatManager(AsyncManager.AsyncManager asyncManager)
        {
            _asyncManager = asyncManager;
            // Registers OnCheatDetected as the toolkit's callback, so detection starts as soon as
            // the container builds this manager.
            ObscuredCheatingDetector.StartDetection(OnCheatDetected);
        }

        private readonly AsyncManager.AsyncManager _asyncManager;

        private readonly Timer _cheatEngineTimer = new Timer(1.0f);
        private readonly Timer _keyDownTimerDecrease = new Timer(1.0f);
        /// <summary>
        /// Net presses above this trigger detection. NormalKeyDownRate (10) is taken off at each
        /// decrease tick, so the count climbs only while presses outpace ten per tick; for example,
        /// 101 net presses exceed it.
        /// </summary>
        private readonly int KickKeyDownThreshold = 100;
        private readonly int NormalKeyDownRate = 10;

        private List<Vector2> _mouseCoords = new List<Vector2>();
        private Vector2 _previousClickCoords = Vector2.left;
        private int _keyDownCount;

        public void Tick()
        {
        }

        private bool IsCheatEngine(string process)
        {
            // Matches only when both words appear somewhere in the string, in any order and not
            // necessarily next to each other.
            return process.Contains("cheat") && process.Contains("engine");
        }

        private void DetectCheatEngine()
        {
            if (_cheatEngineTimer.Tick())
            {
                _asyncManager.StartCoroutine(CheckCheatEngine());
            }
        }

        private IEnumerator CheckCheatEngine()
        {
            // Enumerating processes can be slow, so the scan runs on a thread-pool task, and
            // returning true ends it at the first match.
            var t = System.Threading.Tasks.Task.Run(() =>
            {
                foreach (var process in Process.GetProcesses())
                {
                    // Reading a process's name or start info can throw, for example once it has
                    // exited. The empty catch skips that one process so the rest are still
                    // checked.
                    try
                    {
                        var processName = process.ProcessName.ToLower();
                        var fileName = process.StartInfo.FileName;

                        if (IsCheatEngine(processName) || IsCheatEngine(fileName))
                            return true;
                    }
                    catch (Exception)
                    {
                    }
                }

                return false;
            });
            while (!t.IsCompleted) yield return null;

            if (t.Result)
            {
                OnCheatDetected();
            }
        }

        private void DetectKeyPresses()
        {
            // Adds one for each frame in which the E key went down.
            if (Input.GetKeyDown(KeyCode.E)) _keyDownCount = _keyDownCount + 1;

            if (_keyDownTimerDecrease.Tick())
            {
                // This never goes below zero, so idle time leaves no room for later bursts.
                _keyDownCount = Math.Max(0, _keyDownCount - NormalKeyDownRate);
            }

            // Checked on every call, so detection fires again on each call while the count stays
            // above 100.
            if (_keyDownCount > KickKeyDownThreshold)
            {
                OnCheatDetected();
            }
        }

        private void OnCheatDetected()
        {
        }
    }
}
