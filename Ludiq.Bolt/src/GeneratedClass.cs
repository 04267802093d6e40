/*
 * Wraps a shell object for generated code and adds member and variable binding, an activation
 * state and an int-keyed member-access surface. BindMember maps member GUID strings to luids that
 * GetMemberLuid later returns. BindVariable reads a typed variable override from the shell's
 * trait. Activate and Deactivate run their hooks only on a real state change, and Deactivate also
 * stops coroutines registered through ScheduleCoroutineAutoStop. Get, Set, Invoke, SetActive(int)
 * and IsActive(int) throw missing-member errors unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Ludiq.Bolt
{
    [Extract(false)]
    [Inspectable]
    public abstract class GeneratedClass<TShell> : IGeneratedClass where TShell : IBoltClassShell
    {
        public TShell shell { get; }

        object IGeneratedType.shell => shell;

        protected GeneratedClass(TShell shell)
        {
            this.shell = shell;
        }

        /// <summary>
        /// Filled by BindMember. Dictionary.Add throws on a repeated GUID, so each member can be
        /// bound only once per instance.
        /// </summary>
        private readonly Dictionary<Guid, int> memberGuidsToLuids = new Dictionary<Guid, int>();

        public virtual void Bind()
        {

        }

        [UsedImplicitly]
        protected void BindMember(string guid, int luid)
        {
            memberGuidsToLuids.Add(Guid.Parse(guid), luid);
        }

        [UsedImplicitly]
        protected T BindVariable<T>(string guid)
        {
            // The GUID must name a variable declared on the shell's type; otherwise binding stops
            // with an InvalidOperationException that names the class.
            if (!shell.type.variables.TryGetValue(Guid.Parse(guid), out var variable))
            {
                throw new InvalidOperationException($"Class {shell.trait.@class} does not contain a variable with GUID:\n{guid}");
            }

            var value = shell.trait.GetVariableOverride(variable);

            // Conversions are tried in this order: a value that already is T, then a shell
            // converted to its generated form, then null for a nullable T. Anything else throws
            // InvalidCastException, including null when TypeUtility reports T as non-nullable.
            if (value is T typedValue)
            {
                return typedValue;
            }

            if (value is IBoltTypeShell typeShell)
            {
                return typeShell.ToGenerated<T>();
            }

            if (value == null && TypeUtility.IsNullable(typeof(T)))
            {
                return default(T);
            }

            throw new InvalidCastException($"Invalid variable binding: {guid} is a {value?.GetType().ToString() ?? "null"}, expected {typeof(T)}.");
        }

        public bool isActive { get; private set; }

        public void SetActive(bool active)
        {
            if (active)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }

        public void Activate()
        {
            if (isActive)
            {
                return;
            }

            // isActive is set only after the hook returns, so if ActivateImplementation throws,
            // the instance stays inactive and the next Activate runs the hook again.
            ActivateImplementation();

            isActive = true;
        }

        public void Deactivate()
        {
            if (!isActive)
            {
                return;
            }

            // The flag is cleared before the hook runs, so a Deactivate re-entered from
            // DeactivateImplementation returns at once. If the hook throws, scheduled coroutines
            // are not stopped.
            isActive = false;

            DeactivateImplementation();

            AutoStopCoroutines();
        }

        public void Toggle()
        {
            if (isActive)
            {
                Deactivate();
            }
            else
            {
                Activate();
            }
        }

        protected virtual void ActivateImplementation()
        {
        }

        protected virtual void DeactivateImplementation()
        {
        }

        /// <summary>
        /// Records a coroutine with its runner so the next Deactivate stops it there; the list is
        /// created on first use.
        /// </summary>
        protected virtual void ScheduleCoroutineAutoStop(MonoBehaviour runner, Coroutine coroutine)
        {
            if (activeCoroutines == null)
            {
                activeCoroutines = new List<(MonoBehaviour runner, Coroutine coroutine)>();
            }

            activeCoroutines.Add((runner, coroutine));
        }

        private List<(MonoBehaviour runner, Coroutine coroutine)> activeCoroutines;

        private void AutoStopCoroutines()
        {
            if (activeCoroutines != null)
            {
                foreach (var activeCoroutine in activeCoroutines)
                {
                    activeCoroutine.runner.StopCoroutine(activeCoroutine.coroutine);
                }

                // Clearing the list means each coroutine is stopped once, and coroutines scheduled
                // afterwards belong to the next activation.
                activeCoroutines.Clear();
            }
        }

        public int GetMemberLuid(Guid memberGuid)
        {
            // A GUID never passed to BindMember ends in a BoltApiException rather than a default
            // luid.
            if (!memberGuidsToLuids.TryGetValue(memberGuid, out var luid))
            {
                throw MissingMemberException(memberGuid);
            }

            return luid;
        }

        public virtual object Get(int member)
        {
            throw MissingMemberException(member);
        }

        public virtual void Set(int member, object value)
        {
            throw MissingMemberException(member);
        }

        public virtual object Invoke(int member, params object[] args)
        {
            throw MissingMemberException(member);
        }

        public virtual void SetActive(int member, bool active)
        {
            throw MissingMemberException(member);
        }

        public virtual bool IsActive(int member)
        {
            throw MissingMemberException(member);
        }

        protected BoltApiException MissingMemberException(int member)
        {
            return new BoltApiException($"Missing member: {member}");
        }

        protected BoltApiException MissingMemberException(Guid member)
        {
            return new BoltApiException($"Missing member: {member}");
        }
    }
}
