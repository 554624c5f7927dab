// Stand-in for the Unity WebSocket plug-in class (global WebSocket): a working client over System.Net.WebSockets.ClientWebSocket.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

public class WebSocket : IDisposable
{
    private readonly Uri _url;
    private readonly ClientWebSocket _socket = new ClientWebSocket();
    private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
    private readonly ConcurrentQueue<byte[]> _received = new ConcurrentQueue<byte[]>();
    private readonly object _sendLock = new object();
    private Task _sending = Task.CompletedTask;
    private volatile string _error;

    public WebSocket(Uri url)
    {
        _url = url;
    }

    public string Error => _error;

    public IEnumerator Connect()
    {
        Task connecting;
        try
        {
            connecting = _socket.ConnectAsync(_url, _cancel.Token);
        }
        catch (Exception e)
        {
            connecting = Task.FromException(e);
        }
        while (!connecting.IsCompleted)
        {
            yield return null;
        }
        if (connecting.IsFaulted || connecting.IsCanceled)
        {
            _error = connecting.Exception?.GetBaseException().Message ?? "connection cancelled";
            yield break;
        }
        Task.Run(ReceiveLoop);
    }

    public byte[] Recv()
    {
        return _received.TryDequeue(out var data) ? data : null;
    }

    public void Send(byte[] buffer)
    {
        lock (_sendLock)
        {
            _sending = _sending.ContinueWith(async _ =>
            {
                try
                {
                    await _socket.SendAsync(new ArraySegment<byte>(buffer), WebSocketMessageType.Binary, true, _cancel.Token);
                }
                catch (Exception e)
                {
                    _error ??= e.Message;
                }
            }).Unwrap();
        }
    }

    public void Close()
    {
        if (_socket.State == WebSocketState.Open)
        {
            _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None)
                .ContinueWith(_ => _cancel.Cancel());
        }
        else
        {
            _cancel.Cancel();
        }
    }

    public void Dispose()
    {
        _cancel.Cancel();
        _socket.Dispose();
    }

    private async Task ReceiveLoop()
    {
        var buffer = new byte[64 * 1024];
        var message = new MemoryStream();
        try
        {
            while (true)
            {
                var result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cancel.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    _error ??= "closed: " + result.CloseStatus + " " + result.CloseStatusDescription;
                    await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage && message.Length > 0)
                {
                    _received.Enqueue(message.ToArray());
                    message.SetLength(0);
                }
            }
        }
        catch (Exception e)
        {
            _error ??= e is OperationCanceledException ? "closed" : e.Message;
        }
    }
}
