/*
 * Runs a background thread that exchanges length-prefixed messages over an already connected
 * socket: each message is a 4-byte length from BitConverter, in this machine's byte order,
 * followed by the payload, and a length of 0 marks a keep-alive. Callers queue outgoing arrays
 * with TrySend and poll TakeReceived, while the worker thread drains the send queue, sends
 * keep-alives when idle, reads whole messages into the received list and sleeps 100 ms per pass.
 * Stop only raises a flag. The worker then closes the socket, stores any exception in
 * StoppedException and sets the state to Disconnected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

using CommonNetwork;
using UnityEngine;

public class SocketSession
{
    private const int _uintLength = sizeof(uint);

    private static volatile int _idCounter;

    public static bool debug;

    private readonly TimeSpan _keepAlivePeriod;

    /// <summary>
    /// Four zero bytes, which the receiver reads as a length prefix of 0 and skips without queuing
    /// anything.
    /// </summary>
    private readonly byte[] _emptyPacket = new byte[_uintLength];
    private readonly List<byte[]> _toSend = new List<byte[]>();
    private readonly List<byte[]> _received = new List<byte[]>();
    private readonly string _logHeader;

    private Socket _socket;
    private byte[] _sendLengthCache;
    /// <summary>
    /// Ticket counter handed out by TrySend, guarded by the _toSend lock; the message with ticket n
    /// has gone out once SendCounter exceeds n, because both start at 0 and sends follow queue
    /// order.
    /// </summary>
    private uint _pendingToSendCounter;

    private volatile uint _sendCounter;
    private volatile Exception _exception;
    private volatile ConnectionState _state;
    private volatile bool _isStopRequested;

    /// <summary>
    /// Interlocked.Increment gives each instance a distinct id, starting at 1, that is used in the
    /// log header.
    /// </summary>
    public readonly int id = Interlocked.Increment(ref _idCounter);

    public SocketSession(Socket socket, TimeSpan readTimeout, TimeSpan keepAlivePeriod)
    {
        if(socket == null) throw new ArgumentNullException("socket");

        _logHeader = string.Format("SOCKET[{0}]: ", id);
        if(debug) Debug.LogFormat("{0}creating, keepAlivePeriod: {1}", _logHeader, keepAlivePeriod);
        // A blocking Receive that waits longer than this throws a SocketException, which ends the
        // worker loop and the session.
        socket.ReceiveTimeout = (int)readTimeout.TotalMilliseconds;
        _socket = socket;
        _keepAlivePeriod = keepAlivePeriod;
        _state = ConnectionState.Connected;

        Thread thread = new Thread(Processing);
        thread.IsBackground = true;
        thread.Priority = System.Threading.ThreadPriority.AboveNormal;
        thread.Start();
    }

    /// <summary>
    /// Returns the oldest received message, or null when none is waiting; removal takes the same
    /// lock the worker uses when adding.
    /// </summary>
    public byte[] TakeReceived()
    {
        if(_received.Count == 0) return null;

        byte[] res = _received[0];
        lock(_received)
        {
            _received.RemoveAt(0);
        }
        return res;
    }

    public ushort ReceivedCount
    {
        get
        {
            return (ushort)_received.Count;
        }
    }

    public ushort SendQueueCount
    {
        get
        {
            lock(_toSend)
            {
                return (ushort)_toSend.Count;
            }
        }
    }

    public uint SendCounter
    {
        get
        {
            return _sendCounter;
        }
    }

    public Exception StoppedException
    {
        get
        {
            return _exception;
        }
    }

    public ConnectionState CurrState
    {
        get
        {
            return _state;
        }
    }

    /// <summary>
    /// Repeated calls do nothing; the worker notices the flag on its next pass and then closes the
    /// socket.
    /// </summary>
    public void Stop()
    {
        if(_isStopRequested) return;

        if(debug) Debug.LogFormat("{0}stop required", _logHeader);
        _isStopRequested = true;

        if(_state == ConnectionState.None) _state = ConnectionState.Disconnecting;
    }

    /// <summary>
    /// Returns null once Stop has been called; otherwise returns the ticket to compare against
    /// SendCounter, so the first call returns 0 and SendCounter becomes 1 after that message is
    /// written.
    /// </summary>
    public uint? TrySend(byte[] toSend)
    {
        if(_isStopRequested) return null;

        lock(_toSend)
        {
            _toSend.Add(toSend);
            return _pendingToSendCounter++;
        }
    }

    void Processing()
    {
        bool wasShutDown = false;
        int sendBuffer = _socket.SendBufferSize;
        int receiveBuffer = _socket.ReceiveBufferSize;

        DateTime lastKeepAliveSendingTime = DateTime.MinValue;
        // The closure updates the captured local, so keep-alives sent from inside the receive loop
        // also reset the idle timer.
        Action keepAliveSend = () =>
        {
            // send keep alive
            _socket.Send(_emptyPacket);
            lastKeepAliveSendingTime = DateTime.Now;
        };
        try
        {
            while(!_isStopRequested)
            {
                // Starting from DateTime.MinValue makes the first pass with an empty queue send a
                // keep-alive at once.
                if(!_toSend.Any() && DateTime.Now - lastKeepAliveSendingTime >= _keepAlivePeriod) keepAliveSend();

                // The whole queue is written before any receiving, so outgoing messages keep their
                // TrySend order.
                while(_toSend.Any()) // all messages must be sent
                {
                    byte[] toSend;
                    lock(_toSend)
                    {
                        toSend = _toSend[0];
                        _toSend.RemoveAt(0);
                    }

                    uint length = (uint)toSend.Length;
                    if(debug) Debug.LogFormat("{0}send message, length: {1}", _logHeader, length);
                    DateTime startSending = DateTime.Now;

                    // For a 5-byte message this writes the 4 bytes for length 5, then the 5
                    // payload bytes.
                    _sendLengthCache = BitConverter.GetBytes(length);
                    _socket.Send(_sendLengthCache);
                    _socket.Send(toSend);

                    TimeSpan sendTime = DateTime.Now - startSending;
                    if(debug) Debug.LogFormat("{0}message sended in {1}", _logHeader, sendTime);
                    // A real message counts as traffic, so the next keep-alive waits a full period
                    // from now.
                    lastKeepAliveSendingTime = DateTime.Now;
                    ++_sendCounter;
                }

                // stop
                if(!wasShutDown && _isStopRequested)
                {
                    wasShutDown = true;
                    _socket.Shutdown(SocketShutdown.Both);
                }

                // receive
                if(!_isStopRequested && _socket.Available >= _uintLength)
                {
                    byte[] lengthBuffer = new byte[_uintLength];
                    DateTime startReceive = DateTime.Now;

                    _socket.Receive(lengthBuffer, _uintLength, SocketFlags.None);
                    uint length = BitConverter.ToUInt32(lengthBuffer, 0);
                    if(debug) Debug.LogFormat("{0}receive packet, length: {1}", _logHeader, length);

                    // recognize empty packet (keep alive) by length equals 0 and skip it
                    if(length != 0)
                    {
                        byte[] buffer;
                        int iterations = 0;
                        using(MemoryStream stream = new MemoryStream())
                        {
                            // The chunk is the smaller of the message length and the receive
                            // buffer size, with a floor of 1; for a length of 100000 and a
                            // 65536-byte buffer, the reads are 65536 and then 34464 bytes when
                            // each Receive fills its request.
                            byte[] chunk = new byte[Math.Min(length, (uint)Math.Max(receiveBuffer, 1))];
                            long accumReceived = 0;
                            while(accumReceived < length) // to be sure we are receive all data correctly
                            {
                                int toReceive = (int)Math.Min((long)chunk.Length, length - accumReceived);
                                int receivedOnIter = _socket.Receive(chunk, 0, toReceive, SocketFlags.None);
                                // A Receive that returns 0 means the peer closed the connection,
                                // so it is raised as ConnectionReset to leave the loop.
                                if(receivedOnIter == 0) throw new SocketException((int)SocketError.ConnectionReset);
                                stream.Write(chunk, 0, receivedOnIter);
                                accumReceived += receivedOnIter;
                                ++iterations;
                                // Keeps the peer's idle timer alive during long multi-chunk
                                // receives.
                                if(DateTime.Now - lastKeepAliveSendingTime >= _keepAlivePeriod) keepAliveSend();
                            }
                            buffer = stream.ToArray();
                        }
                        TimeSpan receiveTime = DateTime.Now - startReceive;
                        if(debug) Debug.LogFormat("{0}packet received in {1}, parts: {2}", _logHeader, receiveTime, iterations);

                        lock(_received)
                        {
                            _received.Add(buffer);
                        }
                    }
                }

                // This pause sets the delay before a queued send or a stop request is noticed.
                Thread.Sleep(100);
            }
            if(debug) Debug.LogFormat("{0}nornaly stopped", _logHeader);
        }
        catch(Exception exc)
        {
            // Stored for callers to read through StoppedException once the state becomes
            // Disconnected.
            _exception = exc;
            if(debug) Debug.LogFormat("{0}processing stopped with exception", _logHeader);
            if(exc is SocketException)
            {
                SocketException se = (SocketException)exc;
                if(debug)
                {
                    Debug.Log(se);
                    Debug.LogFormat("{0}error: {1}, native error: {2}", _logHeader, se.SocketErrorCode, se.NativeErrorCode);
                }
            }
            else if (debug) Debug.Log(exc);
        }
        finally
        {
            // Runs after both a normal stop and a failure, so the socket is always closed and the
            // state always ends as Disconnected.
            _socket.Close();
            _socket = null;
            _state = ConnectionState.Disconnected;
        }
        if(debug) Debug.LogFormat("{0}finaly stopped", _logHeader);
    }
}
