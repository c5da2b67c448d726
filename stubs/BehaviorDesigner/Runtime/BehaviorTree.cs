// Stand-in for Behavior Designer's BehaviorTree component: runs its tasks on the object it is on. A plain
// runner: the tasks run in sequence, one tick per frame, and the sequence starts over when it ends.
using System;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// Starts when the component starts: joins each task to this GameObject and calls OnAwake once.
    /// Each frame the current task is ticked: OnStart when it begins, OnUpdate until it reports Success
    /// or Failure, then OnEnd. Success moves on to the next task; a Failure or the last task's Success
    /// completes the sequence (OnBehaviorComplete on every task), which then starts over from the first
    /// task if RestartWhenComplete is set. Disabling the component stops the tree; enabling it again
    /// starts it from the first task.
    /// </summary>
    public class BehaviorTree : MonoBehaviour
    {
        /// <summary>
        /// The tasks, run in this order.
        /// </summary>
        public List<Task> Tasks = new List<Task>();

        /// <summary>
        /// Whether the sequence starts over after it completes.
        /// </summary>
        public bool RestartWhenComplete = true;

        private bool Awoken;
        private bool Running;
        private int Index;
        private bool TaskStarted;

        private void Start()
        {
            Begin();
        }

        private void OnEnable()
        {
            // The first start comes from Start, once the tasks are in place.
            if (Awoken)
            {
                Begin();
            }
        }

        private void OnDisable()
        {
            if (Running)
            {
                if (TaskStarted)
                {
                    Tasks[Index].OnEnd();
                    TaskStarted = false;
                }
                Complete();
                Running = false;
            }
        }

        private void Update()
        {
            if (!Running)
            {
                return;
            }

            var task = Tasks[Index];
            if (!TaskStarted)
            {
                TaskStarted = true;
                task.OnStart();
            }

            var status = task.OnUpdate();
            if (status == TaskStatus.Running)
            {
                return;
            }

            task.OnEnd();
            TaskStarted = false;

            if (status == TaskStatus.Success && Index + 1 < Tasks.Count)
            {
                Index++;
                return;
            }

            Complete();
            Index = 0;
            Running = RestartWhenComplete;
        }

        private void Begin()
        {
            if (!Awoken)
            {
                Awoken = true;
                foreach (var task in Tasks)
                {
                    task.Bind(gameObject);
                    CreateMissingSharedVariables(task);
                }
                foreach (var task in Tasks)
                {
                    task.OnAwake();
                }
            }

            Index = 0;
            TaskStarted = false;
            Running = Tasks.Count > 0;
        }

        private void Complete()
        {
            foreach (var task in Tasks)
            {
                task.OnBehaviorComplete();
            }
        }

        /// <summary>
        /// A task's shared variable fields always hold a variable (an unshared one when the tree names
        /// none), so tasks can read and write Value without a null check.
        /// </summary>
        private static void CreateMissingSharedVariables(Task task)
        {
            foreach (var field in task.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(SharedVariable).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(task) == null)
                {
                    field.SetValue(task, Activator.CreateInstance(field.FieldType));
                }
            }
        }
    }
}
