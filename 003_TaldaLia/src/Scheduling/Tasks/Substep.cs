namespace TaldaLia.Scheduling.Tasks {
   /// <summary>
   /// One step of a task execution; a task collects those it passes to UpdateProgress during a
   /// run and hands them to its observer on completion.
   /// </summary>
   class Substep {
   }
}
