// Part of the console host that plays the phone for the Lucy core: the screen's text and the user's answers.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Lucy.Host
{
    /// <summary>
    /// Writes what the phone would show, and asks the user when a dialog or picker waits for an answer.
    /// Answers given ahead (a test's) are used first; otherwise the question waits for the next typed line.
    /// </summary>
    public class HostConsole
    {
        private readonly object _lock = new object();
        private readonly Queue<string> _answersAhead = new Queue<string>();
        private readonly Queue<TaskCompletionSource<string>> _questions = new Queue<TaskCompletionSource<string>>();
        private TaskCompletionSource<bool> _questionAsked = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public HostConsole(TextWriter output)
        {
            Out = TextWriter.Synchronized(output);
        }

        public TextWriter Out { get; }

        public bool IsWaitingForAnswer
        {
            get
            {
                lock (_lock)
                {
                    return _questions.Count > 0;
                }
            }
        }

        /// <summary>
        /// Completes when a question starts waiting for a typed answer.
        /// </summary>
        public Task QuestionAsked
        {
            get
            {
                lock (_lock)
                {
                    return _questionAsked.Task;
                }
            }
        }

        public void AnswerAhead(params string[] answers)
        {
            lock (_lock)
            {
                foreach (var answer in answers)
                {
                    _answersAhead.Enqueue(answer);
                }
            }
        }

        public Task<string> AskAsync(string question)
        {
            Out.WriteLine(question);
            lock (_lock)
            {
                if (_answersAhead.Count > 0)
                {
                    var answer = _answersAhead.Dequeue();
                    Out.WriteLine($"> {answer}");
                    return Task.FromResult(answer);
                }

                Out.Write("? ");
                var waiting = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                _questions.Enqueue(waiting);
                _questionAsked.TrySetResult(true);
                return waiting.Task;
            }
        }

        /// <summary>
        /// Gives a typed line to the question that waits longest.
        /// </summary>
        public void Answer(string line)
        {
            TaskCompletionSource<string> question;
            lock (_lock)
            {
                question = _questions.Dequeue();
                if (_questions.Count == 0)
                {
                    _questionAsked = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
            }

            question.SetResult(line);
        }
    }
}
