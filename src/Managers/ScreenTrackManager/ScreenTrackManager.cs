/*
 * Keeps on-screen arrows pointing toward tracked team members. Callers add and remove member ids
 * through TrackMember, UntrackMember and ClearAllTracking. Signal handlers subscribed in
 * Initialize prune ids that left the team and clear all ids when the team changes. Each Tick takes
 * the tracked navigation members with flag bit 1 set and reuses or spawns one pooled arrow per
 * member. It places and rotates each arrow on a ring around the screen center and returns leftover
 * arrows to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.CameraManager;
using Game.Managers.EntityManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.TeamManager;
using Game.Systems.GameSettingsSystem;
using Game.UI.Windows.LevelDisplay;
using UnityEngine;
using Zenject;

namespace Game.Managers.ScreenTrackManager {
    public class ScreenTrackManager : IInitializable, IDisposable, ITickable {
        private readonly MainCamera _camera;
        private readonly SignalBus _signalBus;
        private readonly GameSettingsSystem _gameSettingsSystem;
        private readonly UILevelDisplay _levelDisplay;
        private readonly EntityManager.EntityManager _entityManager;
        private readonly TeamManager.TeamManager _teamManager;
        private readonly TeamNavigationManager _teamNavigationManager;
        private readonly TrackArrow.Pool _trackArrowPool;
        private readonly List<TrackArrow> _arrows = new List<TrackArrow>();
        /// <summary>
        /// Extra radius per arrow index, so later arrows sit on slightly wider rings around the
        /// screen center.
        /// </summary>
        private readonly float _offset = 20f;
        /// <summary>
        /// Ids of the members to track. It is kept apart from the arrows, which are rebuilt from it
        /// every Tick.
        /// </summary>
        private readonly HashSet<ulong> _trackingMembers = new HashSet<ulong>();

        public ScreenTrackManager(
            TeamNavigationManager teamNavigationManager,
            EntityManager.EntityManager entityManager,
            TeamManager.TeamManager teamManager,
            TrackArrow.Pool trackArrowPool,
            MainCamera camera,
            SignalBus signalBus,
            GameSettingsSystem gameSettingsSystem,
            UILevelDisplay levelDisplay
        ) {
            _teamNavigationManager = teamNavigationManager;
            _entityManager = entityManager;
            _teamManager = teamManager;
            _trackArrowPool = trackArrowPool;
            _camera = camera;
            _signalBus = signalBus;
            _gameSettingsSystem = gameSettingsSystem;
            _levelDisplay = levelDisplay;
        }

        public void Dispose() {
            _signalBus.Unsubscribe<TeamChangedSignal>(OnTeamChanged);
            _signalBus.Unsubscribe<TeamMembersChangedSignal>(OnTeamMemberChanged);
        }

        private void OnTeamMemberChanged() {
            // Ids are gathered first because removing from the HashSet while enumerating it would
            // throw.
            var needUntrack = new List<ulong>();
            foreach ( var member in _trackingMembers ) {
                if ( !_teamManager.ContainsMember(member) ) {
                    needUntrack.Add(member);
                }
            }

            foreach ( var untrack in needUntrack ) {
                UntrackMember(untrack);
            }
        }

        private void OnTeamChanged() {
            ClearAllTracking();
        }

        public void Initialize() {
            _signalBus.Subscribe<TeamChangedSignal>(OnTeamChanged);
            _signalBus.Subscribe<TeamMembersChangedSignal>(OnTeamMemberChanged);
        }

        public void Tick() {
            // Keeps only tracked members whose lowest flag bit is set.
            var members = _teamNavigationManager
                          .GetMembers()
                          .Where(x => _trackingMembers.Contains(x.Member) && ( x.Flags & 1u ) != 0u )
                          .ToArray();

            int i = 0;
            int j = 0;
            foreach ( TeamNavigationMember member in members ) {
                if ( !_trackingMembers.Contains(member.Member) ) continue;

                // Arrows are matched to members by list position, and a new one is spawned only
                // when this member has no arrow yet.
                if ( j == _arrows.Count ) {
                    _arrows.Add(_trackArrowPool.Spawn());
                }

                var mem = _teamManager.GetMember(member.Member);
                var entity = _entityManager.GetById(member.Member);
                // PrimaryColor indexes the settings' skin color list to tint the name label.
                var color = _gameSettingsSystem.SkinColors[member.PrimaryColor];
                AlignIcon(_arrows[j], j, new Vector2(member.X, member.Y), mem.MemberName, entity, color);
                ++i;
                ++j;
            }

            // Surplus arrows are returned from the end backwards, then cut off. Example: with 3
            // arrows and 1 member, indices 2 and 1 are despawned and 2 entries are removed from
            // index 1.
            if ( _arrows.Count > i ) {
                for ( j = _arrows.Count - 1; j >= i; --j ) {
                    _trackArrowPool.Despawn(_arrows[j]);
                }

                _arrows.RemoveRange(i, _arrows.Count - i);
            }
        }

        public void TrackMember(ulong member) {
            _trackingMembers.Add(member);
        }

        public void UntrackMember(ulong member) {
            _trackingMembers.Remove(member);
        }

        public void ClearAllTracking() {
            _trackingMembers.Clear();
        }

        /// <summary>
        /// Clamps a rect inside a screen-sized box centered on the anchor origin by moving its
        /// anchored position. Example: on a 1920 px wide screen the box starts at x -960, so a rect
        /// starting at -1000 moves 40 to the right. Returns whether any edge was out.
        /// </summary>
        private bool AlignRectTransformToScreen(RectTransform rectTransform) {
            bool flag = false;
            var rect = rectTransform.rect;
            var anchoredPosition = rectTransform.anchoredPosition;
            rect.x += anchoredPosition.x;
            rect.y += anchoredPosition.y;
            var screen = new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
            var move = (Vector3)anchoredPosition;
            if ( rect.xMin < screen.xMin ) {
                flag = true;
                move += ( Vector3.right * ( screen.xMin - rect.xMin ) );
            }

            if ( rect.xMax > screen.xMax ) {
                flag = true;
                move += ( Vector3.left * ( rect.xMax - screen.xMax ) );
            }

            if ( rect.yMin < screen.yMin ) {
                flag = true;
                move += ( Vector3.up * ( screen.yMin - rect.yMin ) );
            }

            if ( rect.yMax > screen.yMax ) {
                flag = true;
                move += ( Vector3.down * ( rect.yMax - screen.yMax ) );
            }

            rectTransform.anchoredPosition = move;
            return flag;
        }

        private void AlignIcon(TrackArrow icon, int i, Vector2 position, string name, IEntity entity, Color color) {
            // Uses the live entity position when the entity exists and falls back to the
            // navigation coordinates otherwise.
            var entityPos = position;
            if ( entity != null ) {
                entityPos = entity.GetTransform().position;
            }
            var cameraPos = (Vector2)_camera.GetView().transform.position;
            // Direction is measured from the camera in world space. If both positions coincide it
            // is zero, and the arrow sits at the screen center.
            Vector2 direction = ( entityPos - cameraPos ).normalized;
            Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
            AlignRectTransformToScreen(icon.GetRectTransform());
            Vector3 screenPoint = _camera.GetView().WorldToScreenPoint(position);
            // Radius uses integer halving of the screen height. Example: 1080 px gives 520 for
            // index 0 and 540 for index 1.
            Vector2 v = direction * ( Screen.height / 2 - 20 + _offset * i ) + screenCenter;
            
            var transform = _levelDisplay.transform;
            // Keeps arrows no lower than the level display's y position.
            if ( v.y < transform.position.y ) {
                v.y = transform.position.y;
            }

            icon.GetRectTransform().position = v;
            icon.SetText(name);
            icon.SetTextColor(color);
            // Atan2 gives radians, which are converted to degrees for the z rotation.
            float angle = Mathf.Atan2(direction.y, direction.x) * 57.29578f;
            icon.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
            // Wraps the angle into [0, 360). Example: -90 becomes 270.
            angle %= 360f;
            for ( ; angle < 0.0f; angle += 360f ) {
            }

            // Labels on arrows pointing left, strictly between 90 and 270 degrees, are flipped so
            // they stay upright.
            if ( angle < 270.0f && angle > 90.0f ) {
                icon.SetTextFlip(true);
            } else {
                icon.SetTextFlip(false);
            }

            // The arrow shows only when the member's navigation position projects outside the
            // screen rectangle.
            icon.gameObject.SetActive(!( screenPoint.x > 0.0 && screenPoint.x < Screen.width && screenPoint.y > 0.0 && screenPoint.y < Screen.height ));
        }
    }
}
